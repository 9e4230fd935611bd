/*
 * Builds a per-file report for a user's active import session, writes it through the report writer
 * and stores a grouped summary back on the session. GenerateImportSessionReport loads the session
 * and requires that its upload has finished or was canceled. It then loads every session entry and
 * splits the entries into files and folders. Each folder that directly holds a file is resolved
 * into a full destination path and an inherited failure state, and every file becomes a
 * ReportRecord that uses that folder data. The writer returns the reports folder it used; the
 * session is updated only when that folder differs from the stored one. Every storage call is
 * async but is blocked on synchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EnsureThat;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using ZentaNor.DocumentImport.Properties;

namespace ZentaNor.DocumentImport.ReportGeneration
{
    /// <summary>
    /// Generates import report
    /// </summary>
    internal class ImportReportGenerator : IImportReportGenerator
    {
        /// <summary>
        /// Prints the size with at most two decimals, then the unit marker; for example, 1536 bytes
        /// becomes "1.5" followed by the kilobytes marker.
        /// </summary>
        private const string FileSizeFormat = "{0:0.##} {1}";

        private readonly IDocumentImportStorageService storageService;
        private readonly IImportReportWriter importReportWriter;
        private readonly ISessionItemStatusHelper sessionItemStatusHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportReportGenerator" /> class.
        /// </summary>
        /// <param name="storageService">Document import storage service</param>
        /// <param name="importReportWriter">Import report writer</param>
        /// <param name="sessionItemStatusHelper">Session item status helper</param>
        public ImportReportGenerator(IDocumentImportStorageService storageService, IImportReportWriter importReportWriter, ISessionItemStatusHelper sessionItemStatusHelper)
        {
            this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            this.importReportWriter = Ensure.Any.IsNotNull(importReportWriter, nameof(importReportWriter));
            this.sessionItemStatusHelper = Ensure.Any.IsNotNull(sessionItemStatusHelper, nameof(sessionItemStatusHelper));
        }

        /// <inheritdoc />
        public string GenerateImportSessionReport(string userId, bool markReportAsFinal)
        {
            // Rejects a null, empty or whitespace userId before any storage call is made.
            Ensure.String.IsNotNullOrWhiteSpace(userId, nameof(userId));

            // The default token means this lookup cannot be cancelled.
            var documentImportSession = this.storageService.GetActiveSessionAsync(userId, default).GetAwaiter().GetResult();
            // Throws when no active session exists, or when the session is in any state other than
            // UploadFinished or Canceled.
            this.ValidateDocumentImportSession(documentImportSession);
            var result = string.Empty;

            // The match-all predicate with skip 0 and take int.MaxValue loads the whole session in
            // one call.
            var sessionEntities = this.storageService.GetSessionEntitiesAsync(
                documentImportSession.UserId, documentImportSession.Id, i => true, CancellationToken.None, 0, int.MaxValue).GetAwaiter().GetResult();
            // fileEntities is a deferred query and is enumerated twice: once for folder ids and
            // once for the records.
            var fileEntities = sessionEntities.Where(i => !i.IsFolder);
            // Only the folders that directly contain a file become dictionary keys. Their
            // ancestors are resolved recursively but are not stored. A file with no ParentId sits
            // at the destination root.
            var uniqueFolderIdsFromFiles = fileEntities.Where(i => i.ParentId.HasValue).Select(i => i.ParentId.Value).Distinct();
            var folderEntities = sessionEntities.Where(i => i.IsFolder).ToArray();

            var foldersData = this.BuildFoldersData(uniqueFolderIdsFromFiles, documentImportSession.DestinationName, folderEntities);

            var reportRecords = this.BuildReportRecords(fileEntities, documentImportSession.DestinationName, foldersData, documentImportSession.State);

            // The writer receives the session's current reports folder and returns the folder it
            // actually wrote to, which may be a new one.
            result = this.importReportWriter.WriteDataToReports(documentImportSession.ReportsFolderPath, markReportAsFinal, reportRecords);
            this.SaveSessionReportToSession(documentImportSession.UserId, documentImportSession.Id, reportRecords);

            // Ordinal comparison; the new folder is persisted so that later calls for this session
            // reuse it.
            if (!string.Equals(documentImportSession.ReportsFolderPath, result))
            {
                this.storageService.SetSessionReportsFolderAsync(documentImportSession.UserId, documentImportSession.Id, result).GetAwaiter().GetResult();
            }

            return result;
        }

        /// <summary>
        /// Collapses the records into one row per distinct pair of Error and
        /// IsSuccessfullyImported, each with its file count. Error holds a FailureCategory name and
        /// is parsed back ignoring case, and a null Error stores the enum's default value. Example:
        /// three successful files with no error and two failed files with the same category give
        /// two rows, with counts 3 and 2.
        /// </summary>
        private void SaveSessionReportToSession(string userId, Guid sessionId, List<ReportRecord> reportRecord)
        {
            var recordsToSave = reportRecord.GroupBy(i => new { i.Error, IsSuccessful = i.IsSuccessfullyImported }).Select(i => new DocumentImportSessionReportRecord
            {
                IsSuccessful = i.Key.IsSuccessful,
                FailureCategory = i.Key.Error == null ? (int)default(FailureCategory) : (int)Enum.Parse(typeof(FailureCategory), i.Key.Error, true),
                NumberOfFiles = i.Count()
            }).ToList();

            this.storageService.UpdateSessionReport(userId, sessionId, recordsToSave).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A blank userId, a missing active session or a session in the Done state all pass an
        /// empty path on. The writer then chooses the folder.
        /// </summary>
        public string GetActiveImportSessionReportsFolder(string userId)
        {
            var documentImportSessionReportFolderPath = string.Empty;

            if (!string.IsNullOrWhiteSpace(userId))
            {
                var activeSession = this.storageService.GetActiveSessionAsync(userId, default).GetAwaiter().GetResult();
                documentImportSessionReportFolderPath = activeSession != null && activeSession.State != SessionState.Done
                    ? activeSession.ReportsFolderPath
                    : string.Empty;
            }

            return this.importReportWriter.GetImportSessionReportsFolder(documentImportSessionReportFolderPath);
        }

        private void ValidateDocumentImportSession(DocumentImportSessionEntity documentImportSession)
        {
            if (documentImportSession == null)
            {
                throw new Exception("Document import session does not exist.");
            }

            // UploadFinished and Canceled both count as complete; every other state throws.
            if (documentImportSession.State != SessionState.UploadFinished && documentImportSession.State != SessionState.Canceled)
            {
                throw new Exception("Report can not be generated for incomplete session.");
            }
        }

        private List<ReportRecord> BuildReportRecords(
            IEnumerable<FileSystemEntryEntity> fileEntities, string sessionDestinationName, Dictionary<Guid, FolderData> foldersData, SessionState sessionState)
        {
            // Holds one record per file, in the order that storage returned the entries.
            var reportRecords = new List<ReportRecord>();

            foreach (var fileEntity in fileEntities)
            {
                var reportRecord = this.BuildReportRecord(fileEntity, sessionDestinationName, foldersData, sessionState);
                reportRecords.Add(reportRecord);
            }

            return reportRecords;
        }

        private Dictionary<Guid, FolderData> BuildFoldersData(
            IEnumerable<Guid> uniqueFolderIds, string sessionDestinationName, FileSystemEntryEntity[] folderEntities)
        {
            var foldersData = new Dictionary<Guid, FolderData>();

            foreach (var folderId in uniqueFolderIds)
            {
                var folderData = this.GetFolderData(folderId, sessionDestinationName, folderEntities);

                // Add cannot meet a duplicate key, because the ids were made distinct before this
                // call.
                foldersData.Add(folderId, folderData);
            }

            return foldersData;
        }

        /// <summary>
        /// Walks up ParentId recursively to a root folder, whose path starts with the session
        /// destination name. Nothing is cached, so shared ancestors are resolved again for each
        /// folder. Example: root R failed with code X and child Sub completed. Sub's path is
        /// Dest/R/Sub, its state is Failed and its code is X. A code is inherited from the topmost
        /// failed ancestor, because each level copies its parent's already-inherited code.
        /// </summary>
        private FolderData GetFolderData(Guid? folderId, string sessionDestinationName, FileSystemEntryEntity[] folderEntities)
        {
            // First throws if the id is not among the folder entities.
            var currentFolder = folderEntities.First(x => x.Id == folderId);
            var newFolderPath = string.Empty;
            var hasFolderChainCreationError = currentFolder.State == ImportEntryState.Failed;

            // A stored code that ErrorCode does not define becomes Unknown instead of being cast
            // to an undefined value.
            var folderImportState = Enum.IsDefined(typeof(ErrorCode), currentFolder.ErrorCode) ? (ErrorCode)currentFolder.ErrorCode : ErrorCode.Unknown;
            var folderSessionState = currentFolder.State.ToImportSessionItemState();

            if (currentFolder.ParentId.HasValue)
            {
                var parentFolderData = this.GetFolderData(currentFolder.ParentId.Value, sessionDestinationName, folderEntities);

                newFolderPath =
                    $"{parentFolderData.FolderPath}{Path.DirectorySeparatorChar}{currentFolder.SanitizedName}";

                // A failure anywhere above this folder overrides its own state and code, even when
                // the folder itself was created.
                if (parentFolderData.HasFolderChainCreationError)
                {
                    folderImportState = parentFolderData.ErrorCode;
                    folderSessionState = ImportSessionItemState.Failed;
                }

                hasFolderChainCreationError = hasFolderChainCreationError || parentFolderData.HasFolderChainCreationError;
            }
            else
            {
                // A folder with no parent hangs directly under the destination name.
                newFolderPath = $"{sessionDestinationName}{Path.DirectorySeparatorChar}{currentFolder.SanitizedName}";
            }

            return new FolderData
            {
                FolderPath = newFolderPath,
                State = folderSessionState,
                ErrorCode = folderImportState,
                HasFolderChainCreationError = hasFolderChainCreationError
            };
        }

        /// <summary>
        /// The helper combines the file's own state, code and errors with its folder's effective
        /// state and code, the session state and the explicit-cancel flag. It yields the failure
        /// details shown in the record.
        /// </summary>
        private ReportRecord BuildReportRecord(
            FileSystemEntryEntity sessionEntity, string sessionDestinationName, Dictionary<Guid, FolderData> foldersData, SessionState sessionState)
        {
            // The indexer finds every parent, because each ParentId among the files was added to
            // foldersData.
            var folderData = sessionEntity.ParentId.HasValue ? foldersData[sessionEntity.ParentId.Value] : null;
            var importResult = Enum.IsDefined(typeof(ErrorCode), sessionEntity.ErrorCode) ? (ErrorCode)sessionEntity.ErrorCode : ErrorCode.Unknown;
            var importItemResult = this.sessionItemStatusHelper.GetSessionItemStatusDescription(
                sessionEntity.State, importResult, sessionEntity.Errors, folderData?.State, folderData?.ErrorCode, sessionState, sessionEntity.ManualRetryInfo.IsExplicitlyCanceled);
            var reportRecord = new ReportRecord
            {
                IsSuccessfullyImported = sessionEntity.State == ImportEntryState.Completed,
                FilePath = sessionEntity.Path,
                FileName = sessionEntity.SanitizedName,
                FileSize = this.GetFileSizeString(sessionEntity.Size),
                NewLocation = this.GetNewLocationString(sessionDestinationName, folderData),
                Error = importItemResult.ImportFailureDetails?.FailureCategory.ToString(),
                ErrorMessage = importItemResult.ImportFailureDetails?.ErrorMessage,
                EnvelopeId = sessionEntity.EnvelopeId,
                DocumentId = sessionEntity.DocumentId,
                UploadAttempts = sessionEntity.Attempt
            };

            return reportRecord;
        }

        private string GetNewLocationString(string sessionDestinationName, FolderData folderData)
        {
            // A file with no folder data is shown at the destination root.
            return folderData?.FolderPath ?? sessionDestinationName;
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the gigabytes marker is reached.
        /// Example: 5,368,709,120 bytes becomes 5,242,880, then 5,120, then 5, giving "5" and the
        /// gigabytes marker. Larger sizes stay in gigabytes, so 2 TiB shows as 2048.
        /// </summary>
        private string GetFileSizeString(long fileSize)
        {
            string[] sizeMarkers =
            {
                Resources.BytesMarker, Resources.KilobytesMarker, Resources.MegabytesMarker, Resources.GigabytesMarker
            };

            var order = 0;
            // float keeps the fraction that the two-decimal format prints.
            var len = (float)fileSize;

            while (len >= 1024 && order < sizeMarkers.Length - 1)
            {
                order++;
                len /= 1024;
            }

            return string.Format(FileSizeFormat, len, sizeMarkers[order]);
        }

        /// <summary>
        /// Effective per-folder data: its State and ErrorCode may come from a failed ancestor
        /// instead of the folder itself.
        /// </summary>
        private class FolderData
        {
            public string FolderPath { get; set; }

            public ImportSessionItemState State { get; set; }

            public ErrorCode ErrorCode { get; set; }

            public bool HasFolderChainCreationError { get; set; }
        }
    }
}

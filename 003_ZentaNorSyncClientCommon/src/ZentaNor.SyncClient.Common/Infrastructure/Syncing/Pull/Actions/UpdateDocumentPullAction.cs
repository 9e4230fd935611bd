/*
 * Handles a pull "Update" change by downloading the server's current content of one document and
 * writing it to every local sync item that shares its envelope. DownloadDocument first asks two
 * skip checks whether the download can be avoided, using server sync numbers, local unofficial
 * versions, local unsaved edits and multipart upload checksums. If the download goes ahead, it
 * fetches the document info and temp file, copies the file over each non-shortcut path, and
 * refreshes each item's database record. Finally it queues a RENAME change command when any local
 * name differs from the server's name.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AbstractEntity;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
    using DAL;
    using DAL.DbSetExtensions;
    using DAL.Models;
    using Helpers;
    using Microsoft.Practices.Unity;
    using Models;
    using Providers.ContainersLocks;
    using Rest.Contracts.Models;
    using Rest.Contracts.Models.V1;
    using TempFile;
    using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
    using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

    /// <summary>
    ///     Represent of 'Update' pull action type
    /// </summary>
    /// <seealso cref="GetDocumentPullActionBase" />
    public class UpdateDocumentPullAction : GetDocumentPullActionBase
    {
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly INdSyncClient ndSyncClient;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IPathHelper pathHelper;
        private readonly IPullSynchronizer pullSynchronizer;
        /// <summary>
        /// Used only to tag the downloaded temp file with an "EnvId" alternate data stream that
        /// holds the item id.
        /// </summary>
        private readonly IAlternateDataStreamManager alternateDataStreamManager;

        /// <summary>
        ///     Initializes a new instance of the <see cref="UpdateDocumentPullAction" /> class.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="actionLogger">The action logger.</param>
        /// <param name="exceptionLogger">The exception logger.</param>
        /// <param name="environmentHelper">The environment helper.</param>
        /// <param name="globalEvents">The global events.</param>
        /// <param name="fileInfoHelper">The file information helper.</param>
        /// <param name="recentlySyncedDocumentsAdapter">The recently synced documents adapter.</param>
        /// <param name="ndSyncClient">The nd synchronize client.</param>
        /// <param name="ndSyncFileSystemOperationHelper">The nd synchronize file system operation helper.</param>
        /// <param name="pathHelper">The path helper.</param>
        /// <param name="pullSynchronizer">The pull synchronizer.</param>
        public UpdateDocumentPullAction(IUnityContainer unityContainer, IActionLogger actionLogger, IExceptionLogger exceptionLogger, IEnvironmentHelper environmentHelper, IEventStream globalEvents, IFileInfoHelper fileInfoHelper, IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter, INdSyncClient ndSyncClient, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper, IPathHelper pathHelper, IPullSynchronizer pullSynchronizer, IAlternateDataStreamManager alternateDataStreamManager)
            : base(unityContainer, actionLogger, exceptionLogger, environmentHelper, globalEvents, fileInfoHelper, recentlySyncedDocumentsAdapter)
        {
            this.environmentHelper = environmentHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.ndSyncClient = ndSyncClient;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.pathHelper = pathHelper;
            this.pullSynchronizer = pullSynchronizer;
            this.alternateDataStreamManager = alternateDataStreamManager;
        }

        /// <summary>
        ///     Gets the pull action type.
        /// </summary>
        public override PullActionType Type => PullActionType.Update;

        /// <summary>
        ///     Downloads the document's ZentaNor content.
        /// </summary>
        /// <param name="containerLockProvider">The container lock provider.</param>
        /// <param name="ndSyncStorage">The nd synchronize storage.</param>
        /// <returns>
        ///     If file was synchronized properly then return the <see cref="SyncItem" /> of syncItemId in
        ///     <see cref="ChangeCommand" />. Otherwise, returns the first of change command's document synchronization item
        ///     information from database.
        /// </returns>
        /// <exception cref="InvalidOperationException">If cannot find the file information in database.</exception>
        protected override SyncItem DownloadDocument(IContainerLockProvider containerLockProvider, INdSyncStorage ndSyncStorage)
        {
            string documentNdName;
            // The query can return several items, one per local path that holds the same server
            // document.
            var documentSyncItemsWithSameEnvelopeId = ndSyncStorage.SyncItems.GetChangeCommandTargetSyncItems(ChangeCommand);
            var documentSyncItemsWithSameEnvelopeIdCollection = documentSyncItemsWithSameEnvelopeId.ToList();
            // The || short-circuits, so the multipart check runs and may fetch document info only
            // when the first check does not skip. When the multipart check runs, its info is
            // reused at the fetch below so the server is not asked twice.
            if (ShouldSkipDownloadingOfDocument(documentSyncItemsWithSameEnvelopeIdCollection, ChangeCommand.SyncMod) ||
                ShouldSkipDownloadingOfMultipartUploadedDocument(documentSyncItemsWithSameEnvelopeIdCollection, out var ndDocumentInfo))
            {
                // A skipped update still marks every item synchronized, so the same change is not
                // treated as pending again.
                foreach (var documentSyncItemWithSameEnvelopeId in documentSyncItemsWithSameEnvelopeId)
                {
                    documentSyncItemWithSameEnvelopeId.IsSynchronized = true;
                }

                return null;
            }

            ITempFile documentTempFile = null;
            try
            {
                // ndDocumentInfo is already set only when the multipart check fetched it
                // successfully. Otherwise it is fetched here, and a failed call throws into the
                // catch below.
                ndDocumentInfo = ndDocumentInfo ?? ndSyncClient.GetDocumentInfo(ChangeCommand.ItemId, false).ToResultOrException(false);

                documentNdName = environmentHelper.GetDocumentName(ndDocumentInfo);

                // NOTE: "RENAME" is the command used to change file/folder name in ZentaNor API
                ChangeCommand.Name = documentNdName;
                
                documentTempFile = ndSyncClient.DownloadDocument(ChangeCommand.ItemId).ToResultOrException(false);
                // The file is tagged before it is copied, so copies made from it below start from
                // a temp file that already carries the item id.
                alternateDataStreamManager.CreateAltStream(documentTempFile.FullPath, "EnvId", ChangeCommand.ItemId);
            }
            catch
            {
                ActionLogger.Log(string.Format(ActionTextHelper.FailedToDownloadDocumentContentMessageFormat, ChangeCommand.ItemId));
                if (documentTempFile != null)
                {
                    documentTempFile.Dispose();
                }

                // On any failure every item is stamped as touched by pull sync at one shared time,
                // the first item is reported as failed, and the original exception is rethrown.
                var utcNow = DateTime.UtcNow;
                foreach (var documentSyncItemWithSameEnvelopeId in documentSyncItemsWithSameEnvelopeId)
                {
                    documentSyncItemWithSameEnvelopeId.ModificationSource = ModificationSourceEntity.PullSync;
                    documentSyncItemWithSameEnvelopeId.LastUpdatedDateUtc = utcNow;
                }

                RecentlySyncedDocumentsAdapter.DocumentSyncingError(documentSyncItemsWithSameEnvelopeId.FirstOrDefault());
                throw;
            }

            // The larger of the command's and the server's sync numbers is used. For example,
            // command 5 and server 8 give 8, so a local item already at 8 is skipped by the next
            // check.
            var syncMod = Math.Max(ChangeCommand.SyncMod, ndDocumentInfo.DocInfo.SyncMod);
            // This re-checks skipping against the possibly higher server number now that the info
            // is known. Unlike the first check, a skip here returns without marking items
            // synchronized.
            if (ShouldSkipDownloadingOfDocument(documentSyncItemsWithSameEnvelopeId.ToList(), syncMod))
            {
                return null;
            }

            try
            {
                using (documentTempFile)
                {
                    var utcNow = DateTime.UtcNow;
                    foreach (var documentSyncItemWithSameEnvelopeId in documentSyncItemsWithSameEnvelopeId)
                    {
                        var filePath = pathHelper.GetFileSystemFullPath(documentSyncItemWithSameEnvelopeId.RelativePath);
                        // Shortcut items get no content copy, but their date and record are still
                        // updated below.
                        if (!documentSyncItemWithSameEnvelopeId.IsShortcut)
                        {
                            ndSyncFileSystemOperationHelper.CopyFile(documentTempFile.FullPath, filePath, true);
                        }
                        
                        SetFileModifiedDate(filePath, ChangeCommand);

                        // The write time is read back after the date is set, so
                        // DoesDocumentHasLocalNotProcessedChanges sees no local edit on the next
                        // update.
                        documentSyncItemWithSameEnvelopeId.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(filePath);
                        documentSyncItemWithSameEnvelopeId.LastUpdatedDateUtc = utcNow;
                        documentSyncItemWithSameEnvelopeId.ModificationSource = ModificationSourceEntity.PullSync;
                        // Clearing the unofficial version lets later skip checks run again,
                        // because any non-null unofficial version forces a download.
                        documentSyncItemWithSameEnvelopeId.UnofficialVersionNumber = null;
                        documentSyncItemWithSameEnvelopeId.UnofficialVersionLastModifiedServerDateUtc = null;
                        documentSyncItemWithSameEnvelopeId.SyncMod = syncMod;
                        // An empty checksum makes ShouldSkipDownloadingOfMultipartUploadedDocument
                        // return false on later updates until a new multipart upload sets one.
                        documentSyncItemWithSameEnvelopeId.MultipartUploadChecksum = string.Empty;
                        documentSyncItemWithSameEnvelopeId.IsSynchronized = true;
                    }
                }
            }
            finally
            {
                // Saving in finally keeps the records already updated even when a copy throws
                // partway through the loop.
                ndSyncStorage.SaveChanges();
            }


            // documentNdName is always assigned here, because the try block above either sets it
            // or rethrows. Names are compared case-insensitively, so "Report.docx" and
            // "report.docx" trigger no rename.
            if (documentSyncItemsWithSameEnvelopeId.Any(i => !i.NdName.Equals(documentNdName, StringComparison.OrdinalIgnoreCase)))
            {
                var renameCommand = new ChangeCommand(ChangeCommand, "RENAME")
                {
                    Name = documentNdName,
                    SyncMod = syncMod
                };
                // The rename is a separate change command that is built from the current one and
                // carries the server name and the merged sync number.
                pullSynchronizer.ExecuteChangeCommand(renameCommand);
            }

            return documentSyncItemsWithSameEnvelopeId.FirstOrDefault();
        }

        /// <summary>
        /// Returns false without setting any reason when a local item holds unofficial version
        /// content, so such documents are always downloaded. Otherwise the first matching condition
        /// sets SkipReason, and the base IsSkipped is returned.
        /// </summary>
        private bool ShouldSkipDownloadingOfDocument(List<SyncItem> documentSyncItemsWithSameEnvelopeId, long documentServerSyncMod)
        {
            if (DoesLocalDocumentHasUnofficialVersionContent(documentSyncItemsWithSameEnvelopeId))
            {
                return false;
            }

            if (!documentSyncItemsWithSameEnvelopeId.Any())
            {
                SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
            }
            else if (DoesLocalDocumentHasNewerContent(documentSyncItemsWithSameEnvelopeId, documentServerSyncMod))
            {
                SkipReason = PullActionSkipReason.LocalDocumentHasNewerContent;
            }
            else if (DoesDocumentHasLocalNotProcessedChanges(documentSyncItemsWithSameEnvelopeId))
            {
                SkipReason = PullActionSkipReason.DocumentHasLocalNotProcessedChanges;
            }

            return IsSkipped;
        }

        /// <summary>
        /// Applies only when every item has the same non-empty multipart checksum. For example,
        /// local checksums "a" and "a" with server checksum "a" skip the download, while "a" and
        /// "b", or any empty checksum, return false without a server call.
        /// </summary>
        private bool ShouldSkipDownloadingOfMultipartUploadedDocument(List<SyncItem> documentSyncItemsWithSameEnvelopeId, out NdDocumentInformation ndDocumentInfo)
        {
            ndDocumentInfo = null;
            if (documentSyncItemsWithSameEnvelopeId.Any(i => string.IsNullOrEmpty(i.MultipartUploadChecksum)) ||
                documentSyncItemsWithSameEnvelopeId.Select(i => i.MultipartUploadChecksum).Distinct().Count() > 1)
            {
                return false;
            }

            var ndDocumentInfoOperation = ndSyncClient.GetDocumentInfo(ChangeCommand.ItemId, false);
            // A failed info call leaves ndDocumentInfo null and sets no reason, so
            // DownloadDocument fetches the info again itself.
            if (ndDocumentInfoOperation.IsSuccessful)
            {
                ndDocumentInfo = ndDocumentInfoOperation.Result;
                if (documentSyncItemsWithSameEnvelopeId.All(
                    d => string.Equals(
                        d.MultipartUploadChecksum,
                        ndDocumentInfoOperation.Result.DocInfo.Checksum)))
                {
                    SkipReason = PullActionSkipReason.LocalDocumentHasNewerContent;
                }
            }

            return IsSkipped;
        }

        private bool DoesLocalDocumentHasUnofficialVersionContent(IEnumerable<SyncItem> documentSyncItemsWithSameEnvelopeId)
        {
            // Returns true if any single item has an unofficial version number.
            return documentSyncItemsWithSameEnvelopeId.Any(d => d.UnofficialVersionNumber != null);
        }

        private bool DoesLocalDocumentHasNewerContent(IEnumerable<SyncItem> documentSyncItemsWithSameEnvelopeId, long documentServerSyncMod)
        {
            return documentSyncItemsWithSameEnvelopeId.All(d => d.SyncMod >= documentServerSyncMod);
        }

        private bool DoesDocumentHasLocalNotProcessedChanges(IEnumerable<SyncItem> documentSyncItemsWithSameEnvelopeId)
        {
            // Shortcuts are ignored, and paths whose file no longer exists count as unchanged.
            foreach (var documentSyncItemWithSameEnvelopeId in documentSyncItemsWithSameEnvelopeId.Where(syncItem => !syncItem.IsShortcut))
            {
                var filePath = pathHelper.GetFileSystemFullPath(documentSyncItemWithSameEnvelopeId.RelativePath);
                if (pathHelper.FileExists(filePath))
                {
                    // Any difference between the file's current write time and the time stored at
                    // the last pull counts as an unprocessed local edit.
                    if (!fileInfoHelper.GetLastWriteTimeUtc(filePath).Equals(documentSyncItemWithSameEnvelopeId.LastModifiedDateUtc))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

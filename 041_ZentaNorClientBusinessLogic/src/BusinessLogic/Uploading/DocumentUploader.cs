/*
 * Uploads a locally edited document to the repository and records the outcome in local document
 * status storage. The caller first fills the upload object: LoadUploadObjectData or
 * CopyDocumentToTempFolder capture the file's write time. UploadDocument then compares that time
 * with the stored one and picks a direct, multipart or rejected upload by cabinet size rules. It
 * reacts to the returned status by checking the document out and retrying, or by creating an
 * unofficial version. SaveUploadState turns the final result into uploaded, dropped or failed
 * status entries. The upload object is shared mutable state: its UploadedVersion, VersionLabel,
 * cleanup key and version-created flags are changed along the way and read by later steps.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Common.Properties;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using IZentaNorAdapter = ZentaNor.Client.Common.Contracts.Interfaces.IZentaNorAdapter;
using IEchoingDataAdapter = ZentaNor.Client.Common.Contracts.Interfaces.IEchoingDataAdapter;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;
using JournalHelper = ZentaNor.Client.Common.Contracts.Infrastructure.JournalHelper;

namespace ZentaNor.Client.BusinessLogic.Uploading
{
    public class DocumentUploader : IDocumentUploader<DocumentUploadObject, StorageItemInfo>
    {
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly IFileInfoHelper fileHelper;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        private readonly IZentaNorAdapter documentsAdapter;
        private readonly ICheckoutManager checkoutManager;
        private readonly INdDocumentsBackupManager backupManager;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly ISplunkEventsPublisher splunkEventsPublisher;
        private readonly IRepositoryOptionsHelper repositoryOptionsHelper;
        private readonly Client.Common.Contracts.Interfaces.DocumentUploaderIntegration.IMultipartDocumentUploaderHelper multipartDocumentUploaderHelper;
        private readonly ConcurrentDictionary<IMultipartDocumentUploader, DocumentUploadObject> uploadersMapping;

        public DocumentUploader(
            IDocumentStatusesAdapter documentStatusesAdapter, 
            IFileInfoHelper fileHelper,
            IEchoingDataAdapter echoingDataAdapter,
            IZentaNorAdapter documentsAdapter,
            ICheckoutManager checkoutManager,
            INdDocumentsBackupManager backupManager,
            IEnvironmentHelper environmentHelper,
            ISplunkEventsPublisher splunkEventsPublisher,
            IRepositoryOptionsHelper repositoryOptionsHelper,
            Client.Common.Contracts.Interfaces.DocumentUploaderIntegration.IMultipartDocumentUploaderHelper multipartDocumentUploaderHelper)
        {
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.fileHelper = fileHelper;
            this.echoingDataAdapter = echoingDataAdapter;
            this.documentsAdapter = documentsAdapter;
            this.checkoutManager = checkoutManager;
            this.backupManager = backupManager;
            this.environmentHelper = environmentHelper;
            this.splunkEventsPublisher = splunkEventsPublisher;
            this.repositoryOptionsHelper = repositoryOptionsHelper;
            this.multipartDocumentUploaderHelper = multipartDocumentUploaderHelper;
            uploadersMapping = new ConcurrentDictionary<IMultipartDocumentUploader, DocumentUploadObject>();
        }

        public EventHandler<DocumentSaveArgs<DocumentUploadObject, StorageItemInfo>> UploadFinished { get; set; }
        /// <summary>
        /// Read from a static limit on FileInfoHelper rather than from the injected fileHelper or
        /// the cabinet options.
        /// </summary>
        public long MaxUploadSize => FileInfoHelper.MaxDocumentUploadFileSize;

        /// <summary>
        /// Progress is reported against UploadedVersion, so once a new version has been created the
        /// progress belongs to that new version. Uploader_UploadProgressChanged passes
        /// PostProcessing instead of the default Uploading once 100 percent is reached.
        /// </summary>
        public void ProcessUploadingState(DocumentUploadObject uploadObject, int progressPercentage, SaveStatus uploadingStatus = SaveStatus.Uploading)
        {
            documentStatusesAdapter.ProcessUploadingVersionState(
                uploadObject.Id,
                uploadObject.UploadedVersion,
                uploadObject.UserId,
                progressPercentage,
                uploadingStatus);
        }

        /// <summary>
        /// Unlike the progress methods this reports the original Version and VersionLabel, not
        /// UploadedVersion.
        /// </summary>
        public void ProcessWaitingForConnectionState(DocumentUploadObject uploadObject)
        {
            documentStatusesAdapter.ProcessWaitingForConnectionState(uploadObject.Id, uploadObject.Version, uploadObject.VersionLabel);
        }

        /// <summary>
        /// Reads IsVersionCreated and UploadedVersion as UploadDocument left them, so it belongs
        /// after the upload. One of two branches runs, depending on whether a new version was
        /// created on the server.
        /// </summary>
        public void SaveUploadState(DocumentUploadObject uploadObject, OperationResult<StorageItemInfo> uploadOperation)
        {
            // Captured once so the failure time and the fallback upload time share the same tick
            // value.
            var now = DateTime.UtcNow.Ticks;
            // When a version was created, the failed state is cleared for the original Version,
            // while the new data is recorded under UploadedVersion.
            if (uploadObject.IsVersionCreated)
            {
                documentStatusesAdapter.DropFailedUploadState(uploadObject.Id, uploadObject.Version, uploadObject.UserId);
                if (uploadOperation.HasResult)
                {
                    // Stays null when the server returned no last-modified time. Unlike the other
                    // branch, there is no fallback to the local time here.
                    long? uploadTime = null;
                    if (uploadOperation.Result.LastModified != null)
                    {
                        var uploadTimeUtc = uploadOperation.Result.LastModified.Value;

                        uploadTimeUtc = uploadTimeUtc.ToUniversalTime();
                        uploadTime = uploadTimeUtc.Ticks;
                    }

                    documentStatusesAdapter.PersistDocumentVersionData(now, uploadOperation.Result, uploadObject.UserId);
                    documentStatusesAdapter.ProcessUploadedVersionState(uploadObject.Id, uploadObject.UploadedVersion, uploadObject.UserId, true, uploadTime);
                }
            }
            else
            {
                if (uploadOperation.IsSuccessful)
                {
                    if (uploadOperation.HasResult)
                    {
                        long uploadTime;
                        // When email metadata is persisted, the server time is ignored and the
                        // locally captured time is used instead. The local time is also the
                        // fallback when LastModified is missing.
                        if (uploadOperation.Result.LastModified != null && !uploadObject.PersistEmailMetaData)
                        {
                            DateTime uploadTimeUtc = uploadOperation.Result.LastModified.Value;

                            uploadTimeUtc = uploadTimeUtc.ToUniversalTime();
                            uploadTime = uploadTimeUtc.Ticks;
                        }
                        else
                        {
                            uploadTime = now;
                        }

                        documentStatusesAdapter.ProcessUploadedVersionState(uploadObject.Id, uploadObject.UploadedVersion, uploadObject.UserId, true, uploadTime);
                    }
                    else
                    {
                        // A successful result without payload comes from UploadDocument skipping
                        // an unchanged file, so only the failed state is cleared.
                        documentStatusesAdapter.DropFailedUploadState(uploadObject.Id, uploadObject.UploadedVersion, uploadObject.UserId);
                    }
                }
                else
                {
                    // ClientSpecific_TooBigFileInEmailClient is also produced locally when the
                    // cabinet allowance is reached, and it maps to TooBigFileInEmailClient. Any
                    // status other than the two listed maps to Other.
                    var uploadFailureReason = uploadOperation.Status == OperationStatus.ClientSpecific_TooBigFileInEmailClient ? UploadFailureReason.TooBigFileInEmailClient :
                        uploadOperation.Status == OperationStatus.ClientSpecific_UploadingIsBlockedByRepository ? UploadFailureReason.UploadingIsBlockedByRepository : UploadFailureReason.Other;
                    documentStatusesAdapter.SetFailedUploadState(uploadObject.Id, uploadObject.UploadedVersion, uploadObject.UserId, now, uploadFailureReason);
                }
            }

            // Runs on every path. The key is only assigned when a multipart route was chosen;
            // otherwise the object's current value is saved, which is null unless set elsewhere.
            documentStatusesAdapter.SaveMultipartUploadCleanupKey(uploadObject.Id, uploadObject.UploadedVersion, uploadObject.UserId, uploadObject.MultipartUploadCleanupKey);
        }

        public void AddJournalRecord(DocumentUploadObject uploadObject, string filePath, string journalRecord)
        {
            JournalHelper.AddRecord(journalRecord, uploadObject.UserId, uploadObject.Id, uploadObject.UploadedVersion, filePath);
        }

        /// <summary>
        /// No file path is journaled here; the operation result is recorded instead.
        /// </summary>
        public void AddJournalRecord(DocumentUploadObject uploadObject, OperationResult<StorageItemInfo> uploadOperationResult, string journalRecord)
        {
            JournalHelper.AddRecord(journalRecord, uploadObject.UserId, uploadObject.Id, uploadObject.UploadedVersion, null, uploadOperationResult);
        }

        /// <summary>
        /// Captures the source file's write time before copying and overwrites any existing temp
        /// file. UploadDocument compares this time with the stored one to decide whether anything
        /// changed.
        /// </summary>
        public void CopyDocumentToTempFolder(DocumentUploadObject uploadObject, string sourceFileName, string tempFileName)
        {
            uploadObject.WriteTimeTicks = fileHelper.GetLastWriteTimeTicksUtc(sourceFileName);
            fileHelper.Copy(sourceFileName, tempFileName, true);
        }

        public OperationResult<StorageItemInfo> UploadDocument(DocumentUploadObject uploadObject, string sourceFileName, string tempFileName)
        {
            // An unchanged write time means there is nothing new to send. Progress is set to 100
            // and a successful result without payload is returned, which SaveUploadState handles
            // by dropping any failed state.
            if (uploadObject.DocumentInfo.WriteTicks == uploadObject.WriteTimeTicks)
            {
                var responsePayload = OperationResult.Successful<StorageItemInfo>();
                ProcessUploadingState(uploadObject, 100);

                return responsePayload;
            }

            // The stored modified date is converted to UTC and sent as the version modified date.
            var versionModifiedDate = uploadObject.DocumentInfo.Modified;
            if (environmentHelper.IsPerformanceMetricsEnabled)
            {
                splunkEventsPublisher.LogTimeBenchmarkForAction(TargetProcessInfo.GetSnapshot(),
                    new TimeBenchmarkContent()
                    {
                        Action = "Upload initiated.",
                        DocumentId = uploadObject.DocumentInfo?.NdDocumentEchoInfo?.Identifier ?? "Unknown",
                        DocumentVersion = uploadObject.DocumentInfo?.Version,
                        EnvelopeId = uploadObject.Id,
                        IsEchoingClientEnabled = true,
                        Place = "Document uploader",
                        UtcTicks = DateTime.UtcNow.Ticks,
                        RepositoryId = uploadObject.DocumentInfo?.NdDocumentEchoInfo?.RepositoryId
                    });
            }

            AddJournalRecord(uploadObject, tempFileName, "Upload started");

            // Content is sent from the temp copy. The source path is only used to look up or save
            // the content tag.
            var uploadOperation = CallDocumentUpload(
                uploadObject, tempFileName, versionModifiedDate.ToUniversalTime(), sourceFileName);
            switch (uploadOperation.Status)
            {
                // The server rejected the upload as targeting an outdated version. Current info is
                // fetched, and if the document is no longer checked out it is checked out again
                // and the upload retried.
                case OperationStatus.ObsoleteVersionUploadOperation:
                    var documentInfoGetResult = documentsAdapter.GetDocumentInfo(uploadObject.Id, uploadObject.UploadedVersion, true, operationId: null,
                        false, true, OptionalAttributesHolder.CheckOutManagerCheckOut, true);
                    if (documentInfoGetResult.HasResult && !documentInfoGetResult.Result.IsCheckedOut)
                    {
                        TracingHelper.WriteIfEnabled($"Document is checked in. Trying to check out: {uploadObject.Id}");
                        var result = checkoutManager.Checkout(uploadObject.Id, uploadObject.UploadedVersion, uploadObject.UserId, documentInfoGetResult.Result,
                            addToRecent: false, isReadOnly: false);
                        // A failed checkout keeps the ObsoleteVersionUploadOperation status but
                        // carries the checkout error message.
                        if (!result.IsSuccessful)
                        {
                            uploadOperation = new OperationResult<StorageItemInfo>
                            {
                                StatusMessage = result.StatusMessage,
                                Result = documentInfoGetResult.ToResult<DocumentInfo>(null),
                                Status = OperationStatus.ObsoleteVersionUploadOperation
                            };
                        }
                        else
                        {
                            // Recursive retry: the write-time comparison, size check and status
                            // handling all run again, including this branch if the retry is again
                            // reported obsolete.
                            uploadOperation = UploadDocument(uploadObject, sourceFileName, tempFileName);
                        }
                    }
                    else if (!documentInfoGetResult.IsSuccessful)
                    {
                        uploadOperation = documentInfoGetResult.ToEmptyResult<StorageItemInfo>();
                        break;
                    }

                    break;
                case OperationStatus.Successful:
                    if (environmentHelper.IsPerformanceMetricsEnabled)
                    {
                        splunkEventsPublisher.LogTimeBenchmarkForAction(TargetProcessInfo.GetSnapshot(),
                            new TimeBenchmarkContent()
                            {
                                Action = "Upload completed.",
                                DocumentId = uploadObject.DocumentInfo?.NdDocumentEchoInfo?.Identifier ?? "Unknown",
                                DocumentVersion = uploadOperation.Result.Version,
                                EnvelopeId = uploadObject.Id,
                                IsEchoingClientEnabled = true,
                                Place = "Document uploader",
                                UtcTicks = DateTime.UtcNow.Ticks,
                                RepositoryId = uploadObject.DocumentInfo?.NdDocumentEchoInfo?.RepositoryId
                            });
                    }

                    // A version number different from the starting Version means the server stored
                    // the content as a new version, so it is registered locally and flagged
                    // official. For example, uploading to version 3 and getting version 4 back
                    // sets UploadedVersion to 4. SaveUploadState then clears the failed state of 3
                    // and records 4 as uploaded.
                    if (uploadOperation.Result.Version != uploadObject.Version)
                    {
                        UpdateDbDataWithNewVersion(uploadObject, sourceFileName, uploadOperation, true);
                        uploadObject.SetVersionCreated(true);
                    }
                    break;
                // The document changed on the server since it was opened. The local content is
                // saved as a new unofficial version instead, with a message naming the file.
                case OperationStatus.ClientSpecific_DocumentWasCheckedInSinceLastOpen:
                case OperationStatus.ClientSpecific_DocumentWasModifedSinceLastOpen:
                    var createNewVersionMsg = uploadOperation.Status == OperationStatus.ClientSpecific_DocumentWasCheckedInSinceLastOpen
                        ? string.Format(Resources.NotLastOrOfficialVesionUpload, Path.GetFileName(sourceFileName))
                        : string.Format(Resources.AnotherUserHasUpdatedDocument, Path.GetFileName(sourceFileName));
                    uploadOperation = CallCreateAndUploadDocumentVersion(uploadObject, uploadObject.DocumentInfo, tempFileName, sourceFileName,
                        createNewVersionMsg);
                    break;
            }

            // Any other status, including the local size rejection, is returned as
            // CallDocumentUpload produced it.
            return uploadOperation;
        }

        /// <summary>
        /// Fills the upload object from echoed data keyed by user and file path. Version and
        /// UploadedVersion both start at the stored version, and the file's current write time is
        /// captured for the change check. Throws InvalidOperationException when no echoed data
        /// exists.
        /// </summary>
        public void LoadUploadObjectData(DocumentUploadObject uploadObject)
        {
            var docInfo = echoingDataAdapter.Read(uploadObject.UserId, uploadObject.FullFileName);
            if (docInfo != null)
            {
                uploadObject.DocumentInfo = docInfo;
                uploadObject.Version = docInfo.Version;
                uploadObject.UploadedVersion = docInfo.Version;
                uploadObject.VersionLabel = docInfo.VersionLabel;
                uploadObject.WriteTimeTicks = fileHelper.GetLastWriteTimeTicksUtc(uploadObject.FullFileName);
            }
            else
            {
                throw new InvalidOperationException("Document info does not exist.");
            }
        }

        /// <summary>
        /// Requires DocumentInfo to be loaded first, for example by LoadUploadObjectData.
        /// </summary>
        public bool CheckContentUploadingShouldBeOmitted(DocumentUploadObject uploadObject)
        {
            return uploadObject.DocumentInfo.IsFileDeletedByDLP;
        }

        /// <summary>
        /// Creates a new unofficial version. The route is chosen by the same cabinet size rules as
        /// CallDocumentUpload, measured on the temp file.
        /// </summary>
        private OperationResult<StorageItemInfo> CallCreateAndUploadDocumentVersion(
            DocumentUploadObject uploadObject, DocumentEchoInfo docInfo,
            string tempFileName, string sourceFileName, string message)
        {
            OperationResult<StorageItemInfo> result;

            var uploadAllowedByCabinet = repositoryOptionsHelper.CheckUploadAllowedByCabinet(
                uploadObject.CabinetId, fileHelper.GetFileSize(tempFileName));
            switch (uploadAllowedByCabinet)
            {
                case UploadSizeValidationResult.UploadAllowed:
                    result = CreateAndUploadDocumentVersion(uploadObject, tempFileName, sourceFileName);
                    break;
                case UploadSizeValidationResult.MultipartUploadRequired:
                    // A fresh cleanup key is made for each multipart attempt and is persisted
                    // later by SaveUploadState.
                    uploadObject.MultipartUploadCleanupKey = Guid.NewGuid().ToString();

                    var fileExtension = FileNameNormalization.GetFileExtensionWithoutDot(sourceFileName);
                    // The same ContinueWith logging applies here as on the direct creation path.
                    result = multipartDocumentUploaderHelper.CreateNewVersionAndCallMultipartUpload(
                        uploadObject.Id,
                        uploadObject.UploadedVersion,
                        null,
                        null,
                        fileExtension,
                        string.Empty,
                        string.Empty,
                        false,
                        CheckOutState.Unchecked,
                        true,
                        uploadObject.PersistEmailMetaData,
                        uploadObject.PersistLastModified,
                        uploadObject.SetOfficial,
                        uploadObject.UserId,
                        uploadObject.FullFileName,
                        tempFileName,
                        (sender, args) => Uploader_UploadProgressChanged(uploadObject, args),
                        true,
                        false,
                        uploadObject.MultipartUploadCleanupKey)
                        .ContinueWith(uploadResult => LogNewUnofficialVersionCreated(uploadResult, uploadObject, tempFileName));
                    break;
                case UploadSizeValidationResult.OverallFileSizeAllowanceReached:
                    result = new OperationResult(Resources.FileTooBigUploadErrorMessage, OperationStatus.ClientSpecific_TooBigFileInEmailClient)
                        .ToEmptyResult<StorageItemInfo>();
                    break;
                default:
                    // A validation result value not handled above is rejected with an exception
                    // rather than treated as allowed.
                    throw new ArgumentOutOfRangeException();
            }

            // Only a successful result registers the new version and flags it unofficial with the
            // conflict message. SaveUploadState then takes its created-version branch.
            if (result.IsSuccessful)
            {
                UpdateDbDataWithNewVersion(uploadObject, sourceFileName, result, false);
                uploadObject.SetVersionCreated(false, message);
            }

            return result;
        }

        /// <summary>
        /// Does nothing without a result. Otherwise it links the new version to the original
        /// Version in the checkout manager and updates the echoed data. It also moves
        /// UploadedVersion and VersionLabel to the new version so later status calls target it,
        /// while Version keeps the original number.
        /// </summary>
        private void UpdateDbDataWithNewVersion(DocumentUploadObject uploadObject, string sourceFileName, OperationResult<StorageItemInfo> createNewVersionOpearation, bool isOfficialVersion)
        {
            if (createNewVersionOpearation.HasResult)
            {
                checkoutManager.RegisterNewVersionFromExisting(uploadObject.Id, uploadObject.Version,
                    createNewVersionOpearation.Result.Version, createNewVersionOpearation.Result.VersionLabel, uploadObject.UserId);
                echoingDataAdapter.UpdateDocumentVersion(uploadObject.UserId, sourceFileName, createNewVersionOpearation.Result, isOfficialVersion);
                uploadObject.UploadedVersion = createNewVersionOpearation.Result.Version;
                uploadObject.VersionLabel = createNewVersionOpearation.Result.VersionLabel;
            }
        }

        /// <summary>
        /// Picks the upload route from the cabinet size rules. The choices are a direct update, a
        /// multipart upload with the stored checksum, or a local too-big result without any server
        /// call.
        /// </summary>
        private OperationResult<StorageItemInfo> CallDocumentUpload(DocumentUploadObject uploadObject, string filePath, DateTime? versionModifiedDate, string sourceFileName)
        {
            var uploadSize = fileHelper.GetFileSize(filePath);
            var uploadAllowed = repositoryOptionsHelper.CheckUploadAllowedByCabinet(uploadObject.CabinetId, uploadSize);

            switch (uploadAllowed)
            {
                case UploadSizeValidationResult.UploadAllowed:
                    // The same tag is passed for both tag parameters of UpdateDocument.
                    var contentTag = GetDocumentContentTag(uploadObject, sourceFileName);
                    return documentsAdapter.UpdateDocument(
                        uploadObject.Id,
                        uploadObject.UploadedVersion,
                        filePath,
                        versionModifiedDate,
                        uploadObject.AddToRecent,
                        uploadObject.PersistLastModified,
                        uploadObject.PersistEmailMetaData,
                        true,
                        contentTag,
                        contentTag,
                        uploadObject.DocumentInfo.NdDocumentEchoInfo.ContentServerSupported,
                        uploadObject.SetOfficial);

                case UploadSizeValidationResult.MultipartUploadRequired:
                    uploadObject.MultipartUploadCleanupKey = Guid.NewGuid().ToString();

                    return multipartDocumentUploaderHelper.CallMultipartUpload(
                        uploadObject.Id,
                        uploadObject.UploadedVersion,
                        versionModifiedDate,
                        uploadObject.DocumentInfo.MatchChecksum,
                        uploadObject.AddToRecent,
                        uploadObject.PersistEmailMetaData,
                        uploadObject.PersistLastModified,
                        uploadObject.SetOfficial,
                        uploadObject.UserId,
                        uploadObject.FullFileName,
                        filePath,
                        (sender, args) => Uploader_UploadProgressChanged(uploadObject, args),
                        true,
                        false,
                        uploadObject.MultipartUploadCleanupKey);

                case UploadSizeValidationResult.OverallFileSizeAllowanceReached:
                    return new OperationResult(Resources.FileTooBigUploadErrorMessage, OperationStatus.ClientSpecific_TooBigFileInEmailClient)
                        .ToEmptyResult<StorageItemInfo>();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Creates the unofficial version directly from the temp file. The extension is taken from
        /// the source name, not the temp file.
        /// </summary>
        private OperationResult<StorageItemInfo> CreateAndUploadDocumentVersion(DocumentUploadObject uploadObject, string tempFileName,
            string sourceFileName)
        {
            var fileExtension = FileNameNormalization.GetFileExtensionWithoutDot(sourceFileName);
            var response = documentsAdapter.CreateAndUploadUnofficialDocumentVersion(uploadObject.Id, uploadObject.UploadedVersion,
                fileExtension, string.Empty, tempFileName, true, uploadObject.DocumentInfo.NdDocumentEchoInfo.ContentServerSupported)
                .ContinueWith(operationResult => LogNewUnofficialVersionCreated(operationResult, uploadObject, tempFileName));

            return response;
        }

        /// <summary>
        /// Continuation for both version-creating paths. SourceVersion reads UploadedVersion, which
        /// still holds the pre-creation number because UpdateDbDataWithNewVersion runs only
        /// afterwards. The journal entry is written even when the result is null, then without a
        /// version.
        /// </summary>
        private StorageItemInfo LogNewUnofficialVersionCreated(StorageItemInfo operationResult, DocumentUploadObject uploadObject, string docPath)
        {
            if (operationResult != null && environmentHelper.IsSplunkTracingEnabled)
            {
                splunkEventsPublisher.LogNewUnofficialVersionCreated(TargetProcessInfo.GetSnapshot(),
                    new NewUnofficialVersion
                    {
                        EnvelopeId = uploadObject.Id,
                        CreatedVersion = operationResult.Version.ToString(),
                        SourceVersion = uploadObject.UploadedVersion.ToString(),
                        OperationStatus = OperationStatus.Successful
                    });
            }

            JournalHelper.AddRecord("Created unofficial version. Upload started", uploadObject.UserId, uploadObject.Id, operationResult?.Version, docPath);
            return operationResult;
        }

        /// <summary>
        /// Progress is floored, so 99.6 reports 99 and stays Uploading. Only a floored value of 100
        /// or more switches to PostProcessing.
        /// </summary>
        private void Uploader_UploadProgressChanged(DocumentUploadObject uploadObject, UploadProgressChangedEventArgs e)
        {
            var progressPercentage = (int)Math.Floor(e.ProgressPercentage);
            var saveStatus = progressPercentage < 100 ? SaveStatus.Uploading : SaveStatus.PostProcessing;

            ProcessUploadingState(uploadObject, progressPercentage, saveStatus);
        }

        /// <summary>
        /// Reuses the stored content tag. If it is blank, a new GUID is generated and saved against
        /// the source file so later uploads send the same tag.
        /// </summary>
        private string GetDocumentContentTag(DocumentUploadObject uploadObject, string sourceFileName)
        {
            var tag = uploadObject.DocumentInfo.ContentTag;
            if (string.IsNullOrWhiteSpace(tag))
            {
                tag = Guid.NewGuid().ToString();
                echoingDataAdapter.SaveContentTag(uploadObject.UserId, sourceFileName, tag);
            }

            return tag;
        }
    }
}

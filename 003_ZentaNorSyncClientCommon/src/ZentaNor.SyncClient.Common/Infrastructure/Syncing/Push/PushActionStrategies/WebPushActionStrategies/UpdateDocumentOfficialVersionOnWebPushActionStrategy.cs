/*
 * Pushes a locally edited document to the server as a new official version. After Initialize binds
 * the sync item and storage, ExecutePushActionOnWeb records the file's write time, fetches the
 * server's document information, tests for an inconsistent state against the server's sync mark
 * and checksum, runs the upload checks and then uploads. The inherited Execute passes the result
 * to one of two handlers. HandleSuccessfulResult stores the new sync mark and checksum.
 * HandleNotSuccessfulResult turns each refusal status into a copy, an unofficial version or an
 * unsaved version through the conflict solver, then restores the synced document.
 */
using System;
using System.Threading;
using ZentaNor.SyncClient.Common.Properties;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class UpdateDocumentOfficialVersionOnWebPushActionStrategy : WebPushActionStrategy<DocumentUploadResult<NdDocumentStat>>
    {
        private readonly INotificationProvider notificationProvider;
        private readonly IPathHelper pathHelper;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly ISyncItemRestorer syncItemRestorer;
        private readonly IRepositoryOptionsHelper repositoryOptionsHelper;
        /// <summary>
        /// Write time read just before the server calls; HandleSuccessfulResult stores this value
        /// instead of reading the file again.
        /// </summary>
        private DateTime localLastWriteTimeUtc;

        public UpdateDocumentOfficialVersionOnWebPushActionStrategy(
            IPathHelper pathHelper,
            IFileInfoHelper fileInfoHelper,
            INdSyncClient ndSyncClient,
            INotificationProvider notificationProvider,
            IActionLogger actionLogger,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IUpdateConflictSolver updateConflictSolver,
            ISyncItemRestorer syncItemRestorer,
            IRepositoryOptionsHelper repositoryOptionsHelper)
        {
            NdSyncClient = ndSyncClient;
            ActionLogger = actionLogger;
            FileInfoHelper = fileInfoHelper;
            UpdateConflictSolver = updateConflictSolver;
            NdSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.notificationProvider = notificationProvider;
            this.pathHelper = pathHelper;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.syncItemRestorer = syncItemRestorer;
            this.repositoryOptionsHelper = repositoryOptionsHelper;
        }

        protected INdSyncClient NdSyncClient { get; }

        protected IActionLogger ActionLogger { get; }

        protected IFileInfoHelper FileInfoHelper { get; }

        protected INdSyncFileSystemOperationHelper NdSyncFileSystemOperationHelper { get; }

        protected IUpdateConflictSolver UpdateConflictSolver { get; }

        /// <summary>
        /// FileFullPath, FileName, DocumentSyncItem and NdSyncStorage stay null until Initialize
        /// runs, and the web call and both result handlers read them.
        /// </summary>
        protected string FileFullPath { get; private set; }

        protected string FileName { get; private set; }

        protected SyncItem DocumentSyncItem { get; private set; }

        protected INdSyncStorage NdSyncStorage { get; private set; }

        /// <summary>
        /// Must run before Execute; it returns the instance so it can be chained right after
        /// construction.
        /// </summary>
        public UpdateDocumentOfficialVersionOnWebPushActionStrategy Initialize(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            this.DocumentSyncItem = documentSyncItem;
            this.NdSyncStorage = ndSyncStorage;
            // The absolute path is derived from the item's relative path, while FileName is the
            // item's local name, which balloons and the failure log show.
            this.FileFullPath = this.pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
            this.FileName = documentSyncItem.LocalName;

            return this;
        }

        public override DocumentUploadResult<NdDocumentStat> ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            ActionLogger.Log(ActionTextHelper.UpdatingDocumentOnServerStartedFormat, FileFullPath);
            // Captured before any server call, so it reflects the file as it was when the push
            // began.
            localLastWriteTimeUtc = FileInfoHelper.GetLastWriteTimeUtc(FileFullPath);

            // CallRestSafely wraps the call in a result object. When that object carries no
            // document information, the push stops with status Unknown. HandleNotSuccessfulResult
            // handles Unknown in its default branch with an error balloon and a syncing-error
            // entry.
            var documentInformationResult = NdSyncClient
                .CallRestSafely(client => client.GetDocumentInfo(this.DocumentSyncItem.EnvelopeId, false));

            if (!documentInformationResult.HasResult)
            {
                return new DocumentUploadResult<NdDocumentStat>(
                    documentInformationResult,
                    (NdDocumentStat)null,
                    DocumentUploadMethod.None)
                {
                    Status = OperationStatus.Unknown
                };
            }

            return UpdateDocumentOnWeb(documentInformationResult.Result, token);
        }

        private DocumentUploadResult<NdDocumentStat> UpdateDocumentOnWeb(NdDocumentInformation ndDocumentInformation, CancellationToken token)
        {
            ActionLogger.Log(ActionTextHelper.DocumentUpdateRequestFormat, DocumentSyncItem, ndDocumentInformation.DocInfo, DocumentSyncItem.LocalPath);

            // Inconsistent means the server's sync mark is ahead of the item's and the item's
            // stored multipart checksum is blank or differs from the server checksum. Example:
            // item mark 5, server mark 7 and an empty stored checksum gives inconsistent. The same
            // marks with a stored checksum equal to the server's let the update go on, since that
            // checksum is what HandleSuccessfulResult stores after a multipart upload.
            var isFileInInconsistentState = DocumentSyncItem.SyncMod < ndDocumentInformation.DocInfo.SyncMod
                && (string.IsNullOrWhiteSpace(DocumentSyncItem.MultipartUploadChecksum)
                || !string.Equals(DocumentSyncItem.MultipartUploadChecksum, ndDocumentInformation.DocInfo.Checksum));

            if (isFileInInconsistentState)
            {
                return new DocumentUploadResult<NdDocumentStat>
                {
                    Status = OperationStatus.UpdateFailedDueToInconsistentFileState
                };
            }

            // Any status other than Success is returned without a payload so
            // HandleNotSuccessfulResult can map it to a fallback.
            var checkResult = this.CheckCanUpload(ndDocumentInformation);

            if (checkResult != OperationStatus.Success)
            {
                return new DocumentUploadResult<NdDocumentStat>
                {
                    Status = checkResult
                };
            }

            return UpdateDocumentOfficialVersion(ndDocumentInformation, token);
        }

        private DocumentUploadResult<NdDocumentStat> UpdateDocumentOfficialVersion(NdDocumentInformation ndDocumentInformation, CancellationToken token)
        {
            // Check-out mode is decided before the upload because deciding it may also remove a
            // stale local check-out record from storage.
            var checkedOutRequiredValue = GetCheckedOutRequiredValueForUpdatedDocument(ndDocumentInformation.CheckedOut);

            return this.NdSyncClient.CallRestSafely(client => client.UpdateDocument(
                    this.DocumentSyncItem.EnvelopeId,
                    this.FileFullPath,
                    checkedOutRequiredValue,
                    ndDocumentInformation.DocInfo.ModifiedDate,
                    GetDocumentCabinet(ndDocumentInformation),
                    token));
        }

        /// <summary>
        /// Returns Enabled only when storage holds a local check-out record for this user and
        /// envelope and the server reports the document checked out by that record's user. Without
        /// a local record it returns Disabled. With a record the server does not confirm, it
        /// removes the record from storage, without saving here, and returns Disabled.
        /// </summary>
        private CheckOutState GetCheckedOutRequiredValueForUpdatedDocument(NdCheckedOutInfo documentNdCheckedOutInfo)
        {
            var localCheckedOutDocument = this.NdSyncStorage.CheckedOutDocuments
                .Find(this.DocumentSyncItem.UserId, this.DocumentSyncItem.EnvelopeId);

            if (localCheckedOutDocument == null)
            {
                return CheckOutState.Disabled;
            }

            var isCheckedOutBySameUser = documentNdCheckedOutInfo != null
                && documentNdCheckedOutInfo.By == localCheckedOutDocument.UserId;

            if (!isCheckedOutBySameUser)
            {
                this.NdSyncStorage.CheckedOutDocuments.Remove(localCheckedOutDocument);
                return CheckOutState.Disabled;
            }

            return CheckOutState.Enabled;
        }

        public override void HandleSuccessfulResult(DocumentUploadResult<NdDocumentStat> updateDocumentSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            ActionLogger.Log(ActionTextHelper.UpdatingDocumentOnServerSucceededFormat
                , (updateDocumentSuccessfulResult.HasResult) ? updateDocumentSuccessfulResult.Result : null, FileFullPath);

            // The item takes the write time captured before the upload, is marked as changed by
            // push sync and is stamped with the current UTC time.
            this.DocumentSyncItem.LastModifiedDateUtc = localLastWriteTimeUtc;
            this.DocumentSyncItem.ModificationSource = ModificationSourceEntity.PushSync;
            this.DocumentSyncItem.LastUpdatedDateUtc = DateTime.UtcNow;

            // Without a result payload, the sync mark and checksum keep their old values, but the
            // other fields above are still saved.
            if (updateDocumentSuccessfulResult.HasResult)
            {
                this.DocumentSyncItem.SyncMod = updateDocumentSuccessfulResult.Result.SyncMod;
                // The server checksum is kept only after a multipart upload and cleared otherwise;
                // the inconsistency test in UpdateDocumentOnWeb compares against it on the next
                // update.
                this.DocumentSyncItem.MultipartUploadChecksum = updateDocumentSuccessfulResult.UploadMethod == DocumentUploadMethod.MultipartUpload ? updateDocumentSuccessfulResult?.Result?.Checksum : string.Empty;
            }

            this.NdSyncStorage.SaveChanges();
            recentlySyncedDocumentsAdapter.SyncDocument(this.DocumentSyncItem);
        }

        public override void HandleNotSuccessfulResult(DocumentUploadResult<NdDocumentStat> notSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            ActionLogger.Log(ActionTextHelper.UpdatingDocumentOnServerFailedFormat, FileName);

            // ReadOnly and Signed save the edit as a new document copy. Hold, CheckedOut,
            // LockedForEdit and the inconsistent state save it as an unofficial version.
            // DocumentLocked saves it as an unsaved version. Any other status, including Unknown
            // from a failed info fetch, only shows an error balloon and records a syncing error,
            // with no restore.
            switch (notSuccessfulResult.Status)
            {
                case OperationStatus.ReadOnly:
                case OperationStatus.Signed:
                    SaveChangesAsNewDocument(notSuccessfulResult.Status);
                    break;
                case OperationStatus.Hold:
                case OperationStatus.CheckedOut:
                case OperationStatus.LockedForEdit:
                case OperationStatus.UpdateFailedDueToInconsistentFileState:
                    SaveChangesAsUnofficialVersionDocument(notSuccessfulResult.Status, token);
                    break;
                case OperationStatus.DocumentLocked:
                    SaveChangesAsUnsavedVersionDocument();
                    break;
                default:
                    this.notificationProvider.ShowErrorBalloonMessageForItem(
                        FileName,
                        string.Format(Resources.DocumentUpdateOnServerFailedMessageFormat, this.DocumentSyncItem.RelativePath),
                        false);
                    recentlySyncedDocumentsAdapter.DocumentSyncingError(DocumentSyncItem);
                    break;
            }
        }

        private void SaveChangesAsUnsavedVersionDocument()
        {
            // After the conflict solver runs, the overlay icon flag is set only if the item's
            // unsync reason became DocumentLocked; the synced document is restored either way.
            this.UpdateConflictSolver.SaveAsUnsavedDocument(DocumentSyncItem);

            if (DocumentSyncItem.UnsyncReason == UnsyncReasonEntity.DocumentLocked)
            {
                ShouldItemOverlayIconBeUpdated = true;
            }

            RestoreSyncedDocument();
        }

        private void SaveChangesAsUnofficialVersionDocument(OperationStatus updateStatus, CancellationToken token)
        {
            // Each of the three lock states gets its own info balloon up front; the inconsistent
            // state gets none here because its message is shown only once an unofficial version
            // exists.
            switch (updateStatus)
            {
                case OperationStatus.LockedForEdit:
                    notificationProvider.ShowInfoBalloonMessageForItem(FileName, Resources.EditLockedFailMessage, false);
                    break;
                case OperationStatus.Hold:
                    notificationProvider.ShowInfoBalloonMessageForItem(FileName, Resources.EditLitigationHoldFailMessage, false);
                    break;
                case OperationStatus.CheckedOut:
                    notificationProvider.ShowInfoBalloonMessageForItem(FileName, Resources.EditCheckedOutFailMessage, false);
                    break;
            }

            var isUnofficialVersionCreated = UpdateConflictSolver.CreateDocumentUnofficialVersion(DocumentSyncItem, token);

            // When the unofficial version cannot be created, the method returns before the copy
            // and the restore, and no further balloon is shown.
            if (!isUnofficialVersionCreated)
            {
                return;
            }

            if (updateStatus == OperationStatus.UpdateFailedDueToInconsistentFileState)
            {
                notificationProvider.ShowInfoBalloonMessageForItem(FileName, Resources.UpdateFailMessage, false);
            }

            this.UpdateConflictSolver.SaveAsDocumentUnofficialVersionCopy(DocumentSyncItem);
            RestoreSyncedDocument();
        }

        private void SaveChangesAsNewDocument(OperationStatus updateStatus)
        {
            if (updateStatus == OperationStatus.ReadOnly)
            {
                notificationProvider.ShowWarningBalloonMessageForItem(FileName, Resources.EditReadOnlyFailMessage, false);
            }
            else if (updateStatus == OperationStatus.Signed)
            {
                notificationProvider.ShowWarningBalloonMessageForItem(FileName, Resources.EditSignedFailMessage, false);
            }

            // The overlay icon flag is set only if the item's unsync reason records that the copy
            // failed on the path limit; the restore follows in every case.
            this.UpdateConflictSolver.SaveAsDocumentCopy(DocumentSyncItem);

            if (DocumentSyncItem.UnsyncReason == UnsyncReasonEntity.UnableToCreateDocumentCopyDueToPathLimit)
            {
                ShouldItemOverlayIconBeUpdated = true;
            }

            RestoreSyncedDocument();
        }

        private void RestoreSyncedDocument()
        {
            this.syncItemRestorer.RestoreDocument(DocumentSyncItem, NdSyncStorage, false);
        }

        /// <summary>
        /// Returns Success at once unless the cabinet size check yields V1Upload, so the state
        /// checks below apply only to that upload kind. Among them the first match wins, in this
        /// order: checked out by someone else or with no local record, locked, official version
        /// locked, hold, signed. A document checked out by the local record's user returns Success
        /// without the other flags being examined.
        /// </summary>
        private OperationStatus CheckCanUpload(NdDocumentInformation ndDocumentInformation)
        {
            var status = OperationStatus.Success;

            var fileSize = FileInfoHelper.GetFileSize(this.FileFullPath);

            if (repositoryOptionsHelper.CheckUploadAllowedByCabinet(GetDocumentCabinet(ndDocumentInformation), fileSize) != Client.Common.Contracts.Enums.UploadSizeValidationResult.V1Upload) {
                return status;
            }
            
            if (ndDocumentInformation.CheckedOut != null)
            {
                var localCheckedOutDocument = this.NdSyncStorage.CheckedOutDocuments
                    .Find(this.DocumentSyncItem.UserId, this.DocumentSyncItem.EnvelopeId);

                if (localCheckedOutDocument == null || !string.Equals(ndDocumentInformation.CheckedOut.By, localCheckedOutDocument.UserId))
                {
                    status = OperationStatus.CheckedOut;
                }
            }
            else if (ndDocumentInformation.Misc.IsLocked)
            {
                status = OperationStatus.DocumentLocked;
            }
            else if (ndDocumentInformation.Misc.IsOfficialVersionLocked)
            {
                status = OperationStatus.LockedForEdit;
            }
            else if (ndDocumentInformation.Misc.IsHold)
            {
                status = OperationStatus.Hold;
            }
            else if (ndDocumentInformation.Misc.IsSigned)
            {
                status = OperationStatus.Signed;
            }

            return status;
        }

        /// <summary>
        /// Looks up the item's parent container in storage and returns its cabinet id, or null when
        /// no such container is found.
        /// </summary>
        private string GetDocumentCabinet(NdDocumentInformation ndDocumentInformation)
        {
            var parentNdContainer = this.NdSyncStorage.NdContainers
                .Find(this.DocumentSyncItem.UserId, this.DocumentSyncItem.ParentContainerEnvelopeId);

            return parentNdContainer?.GetCabinetId();
        }
    }
}

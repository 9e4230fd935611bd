/*
 * Pushes a local edit to an existing unofficial version of a document instead of the official one.
 * It inherits Initialize, the properties, the failure handling and the lock from the
 * official-version strategy, and replaces only the upload and the success handling. The upload
 * sends the item's unofficial version number and the server modified date last stored for that
 * version. On success, the returned date is recorded for use by the next upload.
 */
using System;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class UpdateDocumentUnofficialVersionOnWebPushActionStrategy : UpdateDocumentOfficialVersionOnWebPushActionStrategy
    {
        /// <summary>
        /// A separate field from the base class's private one of the same name; this class captures
        /// and reads only its own copy.
        /// </summary>
        private DateTime localLastWriteTimeUtc;

        public UpdateDocumentUnofficialVersionOnWebPushActionStrategy(
            IPathHelper pathHelper,
            IFileInfoHelper fileInfoHelper,
            INdSyncClient ndSyncClient,
            INotificationProvider notificationProvider,
            IActionLogger actionLogger,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IUpdateConflictSolver updateConflictSolver,
            ISyncItemRestorer syncItemRestorer,
            IRepositoryOptionsHelper repositoryOptionsHelper) : base(
                pathHelper,
                fileInfoHelper,
                ndSyncClient,
                notificationProvider,
                actionLogger,
                ndSyncFileSystemOperationHelper,
                recentlySyncedDocumentsAdapter,
                updateConflictSolver,
                syncItemRestorer,
                repositoryOptionsHelper)
        {
        }

        public override DocumentUploadResult<NdDocumentStat> ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            // With no stored server date, the minimum UTC date of zero ticks is sent; a stored
            // value is marked as UTC without any conversion. The version number, by contrast, is
            // read through Value, so it must be present.
            var documentVersionLastModifiedServerDateUtc = DocumentSyncItem.UnofficialVersionLastModifiedServerDateUtc.HasValue
                ? DateTime.SpecifyKind(DocumentSyncItem.UnofficialVersionLastModifiedServerDateUtc.Value, DateTimeKind.Utc)
                : new DateTime(0, DateTimeKind.Utc);

            // The cabinet id comes from the parent container in storage and is null when that
            // container is missing.
            var parentNdContainer = NdSyncStorage.NdContainers
                .Find(DocumentSyncItem.UserId, DocumentSyncItem.ParentContainerEnvelopeId);

            string cabinetId = parentNdContainer?.GetCabinetId();

            localLastWriteTimeUtc = FileInfoHelper.GetLastWriteTimeUtc(FileFullPath);
            return NdSyncClient.CallRestSafely(client =>
                client.UpdateDocumentVersion(
                        DocumentSyncItem.EnvelopeId,
                        DocumentSyncItem.UnofficialVersionNumber.Value,
                        FileFullPath,
                        documentVersionLastModifiedServerDateUtc,
                        cabinetId,
                        token));
        }

        public override void HandleSuccessfulResult(DocumentUploadResult<NdDocumentStat> updateDocumentSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            ActionLogger.Log(ActionTextHelper.UpdatingDocumentOnServerSucceededFormat
                , (updateDocumentSuccessfulResult.HasResult) ? updateDocumentSuccessfulResult.Result : null, FileFullPath);

            DocumentSyncItem.LastModifiedDateUtc = localLastWriteTimeUtc;

            // Becomes null when the result has no payload, so the next upload would send the
            // zero-tick date.
            DocumentSyncItem.UnofficialVersionLastModifiedServerDateUtc = updateDocumentSuccessfulResult.Result?.ModifiedDate;

            // While the file is in use, storage is not saved and the unofficial version copy is
            // not refreshed, so the new write time and server date remain only on the in-memory
            // item after this pass.
            if (!NdSyncFileSystemOperationHelper.FileInUse(FileFullPath))
            {
                NdSyncStorage.SaveChanges();
                UpdateConflictSolver.SaveAsDocumentUnofficialVersionCopy(DocumentSyncItem);
            }
        }
    }
}

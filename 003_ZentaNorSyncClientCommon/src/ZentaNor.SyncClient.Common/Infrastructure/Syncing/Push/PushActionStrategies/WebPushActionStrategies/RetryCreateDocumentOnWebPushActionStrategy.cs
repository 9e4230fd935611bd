/*
 * Retries creating a document on the server for a local file whose sync item already exists. It
 * reuses the inherited create flow and changes only two hooks. After a successful create, the
 * server's identifiers are written into the existing item handed to Initialize. After a failure,
 * the item's timestamp is refreshed and the temporary alternate stream is removed. Initialize must
 * be called before the strategy runs.
 */
using System.Threading;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class RetryCreateDocumentOnWebPushActionStrategy : CreateNewDocumentOnWebPushActionStrategy 
    {
        /// <summary>
        /// Existing item to update; it is set only by Initialize, and both hooks below dereference
        /// it, so they need Initialize to have run.
        /// </summary>
        private SyncItem documentSyncItem;

        public RetryCreateDocumentOnWebPushActionStrategy(
            IAlternateDataStreamManager alternateDataStreamManager,
            IFileInfoHelper fileInfoHelper,
            IPathHelper pathHelper,
            INdSyncClient ndSyncClient,
            IPushSynchronizer pushSynchronizer,
            ISynchronizationHelper synchronizationHelper,
            INotificationProvider notificationProvider,
            IActionLogger actionLogger,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IOpenedDocumentFactory openedDocumentFactory,
            IOpenedDocumentsManager openedDocumentsManager,
            IOverlayIconManager overlayIconManager) : base(
            alternateDataStreamManager,
            fileInfoHelper,
            pathHelper,
            ndSyncClient,
            pushSynchronizer,
            synchronizationHelper,
            notificationProvider,
            actionLogger,
            recentlySyncedDocumentsAdapter,
            openedDocumentFactory,
            openedDocumentsManager, 
            overlayIconManager)
        {
        }
        
        public RetryCreateDocumentOnWebPushActionStrategy Initialize(
            string fileFullPath,
            SyncItem parentContainerSyncItem,
            SyncItem documentSyncItem,
            INdSyncStorage ndSyncStorage)
        {
            // The three-argument base overload takes no document item, so the item is kept here
            // separately.
            base.Initialize(fileFullPath, parentContainerSyncItem, ndSyncStorage);

            this.documentSyncItem = documentSyncItem;

            return this;
        }

        protected override SyncItem StoreCreatedDocumentInformation(NdDocumentInformation ndDocumentInformation)
        {
            // Fills the existing item rather than building a new one: the envelope id is passed
            // through TrimEnvelopeId, linkage and parent envelope come from the parent container,
            // and the current local write time is stored alongside the server sync mark and the
            // synchronized flag.
            this.documentSyncItem.EnvelopeId = ndDocumentInformation.DocInfo.Envelope.TrimEnvelopeId();
            this.documentSyncItem.Identifier = ndDocumentInformation.DocInfo.Id;
            this.documentSyncItem.ParentContainerEnvelopeId = ParentContainerSyncItem.EnvelopeId;
            this.documentSyncItem.IsSynchronized = true;
            this.documentSyncItem.IsLinked = ParentContainerSyncItem.IsLinked;
            this.documentSyncItem.SyncMod = ndDocumentInformation.DocInfo.SyncMod;
            this.documentSyncItem.LastModifiedDateUtc = FileInfoHelper.GetLastWriteTimeUtc(FileFullPath);

            return this.documentSyncItem;
        }

        public override void HandleNotSuccessfulResult(DocumentUploadResult<NdDocumentInformation> notSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            ActionLogger.Log(ActionTextHelper.FileUploadFailedFormat, FileFullPath);

            // Records the current write time even though the upload failed, then removes the
            // temporary alternate stream and leaves the overlay icon flag off.
            documentSyncItem.LastModifiedDateUtc = FileInfoHelper.GetLastWriteTimeUtc(FileFullPath);
            DeleteTemporaryAlternateStream(FileFullPath, TempAlternateStreamValue);

            this.ShouldItemOverlayIconBeUpdated = false;
        }
    }
}

/*
 * Deletes a document on the server without forcing it: the class passes all nine dependencies
 * unchanged to the permanent document-deletion strategy and overrides only IsForceDelete with
 * false, so the server call, local cleanup and failure handling all come from the base class.
 */
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class DeleteDocumentOnWebPushActionStrategy : DeleteDocumentPermanentlyOnWebPushActionStrategy
    {
        public DeleteDocumentOnWebPushActionStrategy(
            INdSyncClient ndSyncClient,
            ISyncItemRestorer syncItemRestorer,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IPathHelper pathHelper,
            INotificationProvider notificationProvider,
            IActionLogger actionLogger,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IOverlayIconManager overlayIconManager,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory) 
            : base(
                ndSyncClient,
                syncItemRestorer,
                ndSyncFileSystemOperationHelper,
                pathHelper,
                notificationProvider,
                actionLogger,
                recentlySyncedDocumentsAdapter,
                overlayIconManager,
                synchronizationFactory)
        {
        }

        /// <summary>
        /// False is the only difference from the base strategy; it makes the base request a
        /// non-forced deletion.
        /// </summary>
        protected override bool IsForceDelete => false;
    }
}

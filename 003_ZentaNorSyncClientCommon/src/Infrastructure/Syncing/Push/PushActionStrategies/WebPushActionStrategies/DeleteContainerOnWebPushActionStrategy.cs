/*
 * Deletes a container on the server without forcing it: the class passes every dependency to the
 * permanent-deletion strategy and changes only IsForceDelete, which that strategy sends to
 * DeleteItem as its third argument, so the logging, local cleanup and failure handling stay the
 * same.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class DeleteContainerOnWebPushActionStrategy : DeleteContainerPermanentlyOnWebPushActionStrategy
    {
        public DeleteContainerOnWebPushActionStrategy(INdSyncClient ndSyncClient, ISyncItemRestorer syncItemRestorer,
            INotificationProvider notificationProvider, IActionLogger actionLogger, IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IContainersToSynchronizeManager containersToSynchronizeManager, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
            : base(ndSyncClient, syncItemRestorer, notificationProvider, actionLogger, recentlySyncedDocumentsAdapter, containersToSynchronizeManager,
                synchronizationFactory)
        {
        }

        /// <summary>
        /// False makes DeleteItem receive a non-forced delete request.
        /// </summary>
        protected override bool IsForceDelete => false;
    }
}

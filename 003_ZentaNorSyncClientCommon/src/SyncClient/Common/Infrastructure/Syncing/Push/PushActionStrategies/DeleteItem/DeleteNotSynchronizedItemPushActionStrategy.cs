/*
 * Removes a not-synced item's record from the storage and reports local success, with no web call.
 * Subclasses reach the item and storage through the protected properties that Initialize sets.
 */
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem
{
    public class DeleteNotSynchronizedItemPushActionStrategy : IPushActionStrategy
    {
        protected SyncItem NotSyncedSyncItem { get; private set; }
        protected INdSyncStorage NdSyncStorage { get; private set; }

        public DeleteNotSynchronizedItemPushActionStrategy Initialize(SyncItem notSyncedSyncItem, INdSyncStorage ndSyncStorage)
        {
            NotSyncedSyncItem = notSyncedSyncItem;
            NdSyncStorage = ndSyncStorage;
            return this;
        }

        /// <summary>
        /// Virtual so the container variant can run this removal first and then clear the child
        /// records.
        /// </summary>
        public virtual PushActionResult Execute(CancellationToken token = default)
        {
            NdSyncStorage.SyncItems.Remove(NotSyncedSyncItem);
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

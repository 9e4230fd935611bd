/*
 * Drops an empty ancestor container's record from the storage's NdContainers set and reports local
 * success, without touching the file system or the web.
 */
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem
{
    public class DeleteEmptyAncestorNdContainerPushActionStrategy : IPushActionStrategy
    {
        private NdContainer emptyAncestorNdContainer;
        private INdSyncStorage ndSyncStorage;

        public DeleteEmptyAncestorNdContainerPushActionStrategy Initialize(NdContainer emptyAncestorNdContainer, INdSyncStorage ndSyncStorage)
        {
            this.emptyAncestorNdContainer = emptyAncestorNdContainer;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            // The removal is only staged on the set; nothing here calls SaveChanges, so it is
            // stored only when a save runs elsewhere.
            ndSyncStorage.NdContainers.Remove(emptyAncestorNdContainer);
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

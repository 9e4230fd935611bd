/*
 * Applies a rename of a tracked sync item to local storage only: it sets the item's new local name
 * and, for a container, rewrites the stored paths of its children and, if the container is
 * synchronized, renames the matching container record. Initialize supplies the item, the new name
 * and the storage, and must run before Execute.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.CircuitBreakerActivity
{
    public class RenameTrackedItemPushActionStrategy : IPushActionStrategy
    {
        SyncItem trackedSyncItem;
        string itemNewName;
        INdSyncStorage ndSyncStorage;

        public RenameTrackedItemPushActionStrategy Initialize(SyncItem renamedSyncItem, string itemNewName, INdSyncStorage ndSyncStorage)
        {
            this.trackedSyncItem = renamedSyncItem;
            this.itemNewName = itemNewName;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            // Read before LocalName changes, so the child update gets the path as it stood before
            // the rename, while RelativePath read again afterwards serves as the new path.
            var oldPath = trackedSyncItem.RelativePath;

            trackedSyncItem.LocalName = itemNewName;

            if (trackedSyncItem.IsContainer)
            {
                ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(oldPath, trackedSyncItem.RelativePath, trackedSyncItem.UserId);

                if (trackedSyncItem.IsSynchronized)
                {
                    ndSyncStorage.NdContainers.RenameContainer(oldPath, trackedSyncItem.RelativePath, trackedSyncItem.NdName, trackedSyncItem.UserId);
                }
            }

            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: false);
        }
    }
}

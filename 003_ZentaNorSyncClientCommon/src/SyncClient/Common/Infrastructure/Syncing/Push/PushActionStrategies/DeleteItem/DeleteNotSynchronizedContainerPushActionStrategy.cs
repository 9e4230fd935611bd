/*
 * Removes a not-synced container's own record through the base class, then removes every tracked
 * child record under its relative path for the same user.
 */
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem
{
    public class DeleteNotSynchronizedContainerPushActionStrategy : DeleteNotSynchronizedItemPushActionStrategy
    {
        public override PushActionResult Execute(CancellationToken token = default)
        {
            var pushActionResult = base.Execute(token);

            var notSyncingContainerChildItems = NdSyncStorage.SyncItems.GetTrackedChildItemsByPath(NotSyncedSyncItem.RelativePath, NotSyncedSyncItem.UserId);
            NdSyncStorage.SyncItems.RemoveRange(notSyncingContainerChildItems);
            // The base result is returned unchanged, so removing the children never changes the
            // reported outcome.
            return pushActionResult;
        }
    }
}

/*
 * Renames a not-yet-synchronized folder record, then updates the stored local paths of its
 * children in the sync-item storage.
 */
using ZentaNor.SyncClient.Common.DAL;
using static ZentaNor.SyncClient.Common.DAL.DbSetExtensions.SyncItemsDbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RenameNotSyncedContainerPushActionStrategy: RenameNotSyncedItemPushActionStrategy
	{
    private INdSyncStorage ndSyncStorage;

    public RenameNotSyncedContainerPushActionStrategy Initialize(SyncItem notSyncedContainerSyncItem, string newFolderName, INdSyncStorage ndSyncStorage)
    {
      this.ndSyncStorage = ndSyncStorage;
      Initialize(notSyncedContainerSyncItem, newFolderName);
      return this;
    }

    public override PushActionResult Execute(CancellationToken token = default)
    {
      // The path is read before base.Execute assigns the new LocalName and read again after it.
      // This way the child update gets both the earlier and the current value, scoped to the
      // item's user.
      string sourcePath = NotSyncedItem.RelativePath;
      PushActionResult result = base.Execute(token);
      ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(sourcePath, NotSyncedItem.RelativePath, NotSyncedItem.UserId);
      return result;
    }
	}
}

/*
 * Handles a rename of an item that has no database record by handing the path back to change
 * detection and queuing what it finds for pushing. Initialize stores the path, and Execute uses
 * it.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RenameAbsentInDbItemPushActionStrategy : IPushActionStrategy
  {
    private readonly ILocalChangesTracker localChangesTracker;
    private readonly IPushSynchronizer pushSynchronizer;
    private string itemRelativePath;

    public RenameAbsentInDbItemPushActionStrategy(IPushSynchronizer pushSynchronizer, ILocalChangesTracker localChangesTracker)
    {
      this.pushSynchronizer = pushSynchronizer;
      this.localChangesTracker = localChangesTracker;
    }

    public RenameAbsentInDbItemPushActionStrategy Initialize(string renamedItemRelativePath)
    {
      itemRelativePath = renamedItemRelativePath;
      return this;
    }

    public PushActionResult Execute(CancellationToken token = default)
    {
      // Instead of renaming anything, this queues the tracker's result for the path on the push
      // synchronizer. The returned result is true only in its second flag.
      pushSynchronizer.Enqueue(localChangesTracker.DetectItemLocalChanges(itemRelativePath));
      return new PushActionResult(false, true, false, false, false);
    }
  }
}

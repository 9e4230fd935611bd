/*
 * Renames an item that is not yet synchronized by changing only its LocalName in memory. No file
 * or web operation is done.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RenameNotSyncedItemPushActionStrategy : IPushActionStrategy
  {
    protected SyncItem NotSyncedItem { get; private set; }
    private string newItemName;


    public RenameNotSyncedItemPushActionStrategy Initialize(SyncItem notSyncedItem, string newItemName)
    {
      NotSyncedItem = notSyncedItem;
      this.newItemName = newItemName;
      return this;
    }

    public virtual PushActionResult Execute(CancellationToken token = default)
    {
      NotSyncedItem.LocalName = newItemName;
      // Unlike the revert strategies, this result also sets its fourth flag.
      return new PushActionResult(false, true, false, true, false);
    }

  }
}

/*
 * Puts a container folder's name back through ISyncItemRestorer.RevertFolderName. Subclasses
 * override Execute to show a message first and then call this base version.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RevertContainerNamePushActionStrategy : IPushActionStrategy
  {
    private string newFolderName;
    private INdSyncStorage ndSyncStorage;
    private readonly ISyncItemRestorer syncItemRestorer;

    /// <summary>
    /// Set only through Initialize, and exposed to subclasses so their messages can use the
    /// folder's LocalName.
    /// </summary>
    protected SyncItem ContainerSyncItem { get; private set; }

    public RevertContainerNamePushActionStrategy(ISyncItemRestorer syncItemRestorer)
    {
      this.syncItemRestorer = syncItemRestorer;
    }

    public RevertContainerNamePushActionStrategy Initialize(SyncItem containerSyncItem, string newFolderName, INdSyncStorage ndSyncStorage)
    {
      ContainerSyncItem = containerSyncItem;
      this.newFolderName = newFolderName;
      this.ndSyncStorage = ndSyncStorage;
      return this;
    }

    /// <summary>
    /// Initialize must run before this; otherwise the restorer receives null arguments.
    /// </summary>
    public virtual PushActionResult Execute(CancellationToken token = default)
    {
      syncItemRestorer.RevertFolderName(ContainerSyncItem, newFolderName, ndSyncStorage);
      return new PushActionResult(false, true, false, false, false);
    }

  }
}

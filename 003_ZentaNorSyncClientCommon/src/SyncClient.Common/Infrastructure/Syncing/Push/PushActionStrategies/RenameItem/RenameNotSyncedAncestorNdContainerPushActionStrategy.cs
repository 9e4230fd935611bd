/*
 * Responds to a rename of a folder whose ancestor container is not synchronized by telling the
 * user and putting the ancestor folder's name back. Initialize stores the ancestor container, the
 * new name and the storage, and must run before Execute.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Properties;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RenameNotSyncedAncestorNdContainerPushActionStrategy : IPushActionStrategy
  {
    private NdContainer ancestorNdContainer;
    private string newFolderName;
    private INdSyncStorage ndSyncStorage;
    private readonly ISyncItemRestorer syncItemRestorer;
    private readonly INotificationProvider notificationProvider;

    public RenameNotSyncedAncestorNdContainerPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider)
    {
      this.syncItemRestorer = syncItemRestorer;
      this.notificationProvider = notificationProvider;
    }

    public RenameNotSyncedAncestorNdContainerPushActionStrategy Initialize(NdContainer ancestorNdContainer, string newFolderName, INdSyncStorage ndSyncStorage)
    {
      this.ancestorNdContainer = ancestorNdContainer;
      this.newFolderName = newFolderName;
      this.ndSyncStorage = ndSyncStorage;
      return this;
    }

    public PushActionResult Execute(CancellationToken token = default)
    {
      // The error balloon shows the ancestor's local name. ISyncItemRestorer.RevertFolderName then
      // receives the ancestor, the name the user chose and the storage. The result is true only in
      // its second flag.
      notificationProvider.ShowErrorBalloonMessageForItem(ancestorNdContainer.LocalName,
        Resources.RenameNotSynchronizedFolderMessage, false);
      syncItemRestorer.RevertFolderName(ancestorNdContainer, newFolderName, ndSyncStorage);
      return new PushActionResult(false, true, false, false, false);
    }
  }
}

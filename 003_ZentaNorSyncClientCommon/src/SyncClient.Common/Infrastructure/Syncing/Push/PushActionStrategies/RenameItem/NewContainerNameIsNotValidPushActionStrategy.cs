/*
 * Warns the user that a folder's new name cannot be used, then reverts the folder name through the
 * base RevertContainerNamePushActionStrategy.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class NewContainerNameIsNotValidPushActionStrategy: RevertContainerNamePushActionStrategy
  {
    private readonly INotificationProvider notificationProvider;

    public NewContainerNameIsNotValidPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider) :base(syncItemRestorer)
    {
      this.notificationProvider = notificationProvider;
    }

    public override PushActionResult Execute(CancellationToken token = default)
    {
      // The format's placeholder is filled with the fixed value 100. The base Initialize must have
      // run so that ContainerSyncItem is set.
      notificationProvider.ShowWarningBalloonMessageForItem(ContainerSyncItem.LocalName,
        string.Format(Resources.ContainerNameTooLongMessageFormat, 100), false);
      return base.Execute(token);
    }
  }
}

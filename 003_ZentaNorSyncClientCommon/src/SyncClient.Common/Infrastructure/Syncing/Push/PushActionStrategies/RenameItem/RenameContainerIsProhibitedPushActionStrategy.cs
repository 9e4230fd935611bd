/*
 * Warns the user that renaming this folder is not allowed, then reverts the folder name through
 * the base RevertContainerNamePushActionStrategy.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RenameContainerIsProhibitedPushActionStrategy : RevertContainerNamePushActionStrategy
  {
    private readonly INotificationProvider notificationProvider;

    public RenameContainerIsProhibitedPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider)
      : base(syncItemRestorer)
    {
      this.notificationProvider = notificationProvider;
    }

    public override PushActionResult Execute(CancellationToken token = default)
    {
      // string.Format with no arguments returns the resource text as it is, provided the text
      // holds no placeholders. ContainerSyncItem comes from the base Initialize.
      notificationProvider.ShowWarningBalloonMessageForItem(ContainerSyncItem.LocalName,
        string.Format(Resources.RenameFolderTooLongNameRestrictedMessageFormat), false);
      return base.Execute(token);
    }
  }
}

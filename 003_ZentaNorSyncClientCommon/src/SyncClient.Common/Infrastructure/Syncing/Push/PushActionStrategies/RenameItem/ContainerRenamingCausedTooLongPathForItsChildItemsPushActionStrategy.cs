/*
 * Warns the user that renaming a folder made its children's paths too long, then reverts the
 * folder name through the inherited RevertContainerNamePushActionStrategy logic.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class ContainerRenamingCausedTooLongPathForItsChildItemsPushActionStrategy: RevertContainerNamePushActionStrategy
  {
    private readonly INotificationProvider notificationProvider;

    public ContainerRenamingCausedTooLongPathForItsChildItemsPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider)
      : base(syncItemRestorer)
    {
      this.notificationProvider = notificationProvider;
    }

    public override PushActionResult Execute(CancellationToken token = default)
    {
      // The warning is shown before the revert runs. ContainerSyncItem is set only by the base
      // Initialize, so that must be called first.
      notificationProvider.ShowWarningBalloonMessageForItem(ContainerSyncItem.LocalName,
        Resources.RenamedFolderTooLongNameWhichBreaksPathLimitsForChildItemsMessage, false);
      return base.Execute(token);
    }
  }
}

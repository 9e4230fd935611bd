/*
 * Warns the user that renaming this document is not allowed, then lets the inherited name-revert
 * strategy undo the rename; the notification provider is the only state this class adds to its
 * base.
 */
using ZentaNor.SyncClient.Common.Properties;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
    public class RenameDocumentIsProhibitedPushActionStrategy : RevertDocumentNamePushActionStrategy
    {
        private readonly INotificationProvider notificationProvider;

        public RenameDocumentIsProhibitedPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider)
            : base(syncItemRestorer)
        {
            this.notificationProvider = notificationProvider;
        }

        public override PushActionResult Execute(System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
        {
            this.notificationProvider.ShowWarningBalloonMessageForItem(
                this.DocumentSyncItem.LocalName,
                string.Format(Resources.RenameDocumentTooLongNameRestrictedMessageFormat),
                false);
            // The warning is shown first and does not depend on the revert outcome; the caller
            // receives whatever result the base revert produces.
            return base.Execute(token);
        }
    }
}

/*
 * Handles deletion of an ancestor container that still holds child sync items. It tells the user
 * they lack rights, restores the container through the restorer and reports success without any
 * web call. Initialize must run before Execute, since Execute reads the fields Initialize sets.
 */
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem
{
    public class DeleteAncestorNdContainerWithChildSyncItemsPushActionStrategy : IPushActionStrategy
    {
        private readonly ISyncItemRestorer syncItemRestorer;

        private readonly INotificationProvider notificationProvider;

        private NdContainer ancestorNdContainer;
        private INdSyncStorage ndSyncStorage;

        public DeleteAncestorNdContainerWithChildSyncItemsPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider)
        {
            this.syncItemRestorer = syncItemRestorer;
            this.notificationProvider = notificationProvider;
        }

        /// <summary>
        /// Returns this so creation and initialization can be chained; calling it again replaces
        /// the container and storage used by the next Execute.
        /// </summary>
        public DeleteAncestorNdContainerWithChildSyncItemsPushActionStrategy Initialize(NdContainer ancestorNdContainer, INdSyncStorage ndSyncStorage)
        {
            this.ancestorNdContainer = ancestorNdContainer;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            notificationProvider.ShowErrorBalloonMessageForItem(ancestorNdContainer.LocalName, Resources.DoNotHaveRightMessage);
            syncItemRestorer.RestoreContainer(ancestorNdContainer, ndSyncStorage);
            // Because wasExecutedOnWeb is false, PushSyncResult will not count this as a synced
            // deletion.
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

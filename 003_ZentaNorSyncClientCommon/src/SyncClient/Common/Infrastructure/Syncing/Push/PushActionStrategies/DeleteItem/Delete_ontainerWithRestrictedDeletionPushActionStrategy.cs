/*
 * Responds to deletion of a top-level container. It builds an error text from the container type's
 * display string, shows it in a balloon for the container's name, restores the container and
 * reports local success. Unlike the restricted-container variant, it writes no action log.
 */
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem
{
    public class DeleteСontainerWithRestrictedDeletionPushActionStrategy : IPushActionStrategy
    {
        private readonly ISyncItemRestorer syncItemRestorer;

        private readonly INotificationProvider notificationProvider;

        private NdContainer topLevelNdContainer;
        private INdSyncStorage ndSyncStorage;

        public DeleteСontainerWithRestrictedDeletionPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider)
        {
            this.syncItemRestorer = syncItemRestorer;
            this.notificationProvider = notificationProvider;
        }

        public DeleteСontainerWithRestrictedDeletionPushActionStrategy Initialize(NdContainer topLevelNdContainer, INdSyncStorage ndSyncStorage)
        {
            this.topLevelNdContainer = topLevelNdContainer;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            // The message is formatted from ContainerType.ToDisplayString(), so it names the kind
            // of container; the container's own name goes in as the balloon's item.
            var errorCaption = string.Format(Resources.DeleteTopLevelNDContainerErrorMessageFormat, topLevelNdContainer.ContainerType.ToDisplayString());
            notificationProvider.ShowErrorBalloonMessageForItem(topLevelNdContainer.LocalName, errorCaption);
            syncItemRestorer.RestoreContainer(topLevelNdContainer, ndSyncStorage);
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

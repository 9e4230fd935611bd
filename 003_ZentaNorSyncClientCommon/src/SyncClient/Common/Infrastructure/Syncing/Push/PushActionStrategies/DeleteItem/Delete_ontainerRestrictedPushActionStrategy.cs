/*
 * Handles a container whose deletion is restricted. It logs the failure with the container's local
 * path, shows a balloon built from the restricted-deletion message and the container's name,
 * restores the container and reports local success. Initialize must be called first to set the
 * container and storage.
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
    public class DeleteСontainerRestrictedPushActionStrategy : IPushActionStrategy
    {
        private readonly ISyncItemRestorer syncItemRestorer;

        private readonly INotificationProvider notificationProvider;

        private readonly IActionLogger actionLogger;

        private NdContainer ndContainer;
        private INdSyncStorage ndSyncStorage;

        public DeleteСontainerRestrictedPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider, IActionLogger actionLogger)
        {
            this.syncItemRestorer = syncItemRestorer;
            this.notificationProvider = notificationProvider;
            this.actionLogger = actionLogger;
        }

        public DeleteСontainerRestrictedPushActionStrategy Initialize(NdContainer ndContainer, INdSyncStorage ndSyncStorage)
        {
            this.ndContainer = ndContainer;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            actionLogger.Log(ActionTextHelper.DeleteСontainerRestrictedFailedFormat, ndContainer.ContainerLocalPath);
            var errorCaption = string.Format(Resources.DeleteRestrictedMessageFormat, ndContainer.LocalName);
            // The container name is the balloon's item argument, and the formatted text is its
            // message.
            notificationProvider.ShowErrorBalloonMessageForItem(ndContainer.LocalName, errorCaption);
            syncItemRestorer.RestoreContainer(ndContainer, ndSyncStorage);
            // Success here means the restore was done, not a deletion; wasExecutedOnWeb false
            // keeps PushSyncResult's deletion flag unset.
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

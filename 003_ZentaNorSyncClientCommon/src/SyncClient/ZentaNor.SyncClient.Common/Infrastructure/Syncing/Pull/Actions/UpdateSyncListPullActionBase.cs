/*
 * Base for pull actions that add a container to server synchronization or remove it from it.
 * Subclasses choose the direction through IsAddToSynchronization. Execution makes the matching
 * REST call through CallRestSafely; a failed call sets FailedToExecute and shows a notification.
 * Logging runs afterwards and writes an entry only when the call succeeded.
 */
using System.IO;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public abstract class UpdateSyncListPullActionBase : ContainerPullActionBase
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly ISynchronizationNotificationManager synchronizationNotificationManager;

        protected UpdateSyncListPullActionBase(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            INdSyncClient ndSyncClient,
            ISynchronizationNotificationManager synchronizationNotificationManager,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
            : base(unityContainer, actionLogger, exceptionLogger, envelopeIdToNdSyncContainerTypeConverter)
        {
            this.ndSyncClient = ndSyncClient;
            this.synchronizationNotificationManager = synchronizationNotificationManager;
        }

        /// <summary>
        /// Joins the command's folder path and name with Path.Combine, e.g. "A\B" and "C" give
        /// "A\B\C"; here it is used only in the log message.
        /// </summary>
        public string ContainerPath => Path.Combine(ChangeCommand.Path, ChangeCommand.Name);

        public abstract bool IsAddToSynchronization { get; }

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // Success is judged only by the IsSuccessful flag of the returned result.
            if (!ndSyncClient
                    .CallRestSafely(client => IsAddToSynchronization
                        ? client.AddContainerToSynchronization(ChangeCommand.ItemId)
                        : client.RemoveContainerFromSynchronization(ChangeCommand.ItemId))
                    .IsSuccessful)
            {
                FailedToExecute = true;

                synchronizationNotificationManager.ShowContainerSyncStateChangeFailedNotification(this);
            }
        }

        protected override void LogExecutedPullAction()
        {
            // A failed call has already been reported through the notification, so no success
            // entry is logged for it.
            if (FailedToExecute) return;

            ActionLogger.Log(
                IsAddToSynchronization
                    ? ActionTextHelper.ContainerAddedToSynchronizationFormat
                    : ActionTextHelper.ContainerRemovedFromSynchronizationFormat,
                ChangeCommand.ItemId,
                ContainerPath);
        }
    }
}

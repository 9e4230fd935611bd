/*
 * Marks a pull action as the add-to-synchronization kind. All execution is inherited from
 * UpdateSyncListPullActionBase, which receives every constructor dependency unchanged.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class AddToSyncListPullAction : UpdateSyncListPullActionBase
    {
        public AddToSyncListPullAction(IUnityContainer unityContainer, IActionLogger actionLogger,
            IExceptionLogger exceptionLogger, INdSyncClient ndSyncClient,
            ISynchronizationNotificationManager synchronizationNotificationManager,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter) : base(unityContainer, actionLogger,
            exceptionLogger, ndSyncClient, synchronizationNotificationManager, envelopeIdToNdSyncContainerTypeConverter)
        {
        }

        public override PullActionType Type => PullActionType.AddToSync;
        /// <summary>
        /// The comparer in this document gives the AddToSync type weight 1, so these actions are
        /// processed right after RemoveFromSync actions and before any container or document work.
        /// </summary>
        public override bool IsAddToSynchronization => true;
    }
}

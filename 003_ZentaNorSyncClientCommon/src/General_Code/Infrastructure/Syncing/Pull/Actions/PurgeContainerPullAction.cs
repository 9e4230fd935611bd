/*
 * Handles a purge pull command as a container delete. It reuses the whole base delete action and
 * changes only how the local container and its child containers are removed, flagging that removal
 * as a deletion that happened on the web.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    using ZentaNor.Client.Common.Contracts.Interfaces;

    public class PurgeContainerPullAction : DeleteContainerPullAction
    {
        public PurgeContainerPullAction(IUnityContainer unityContainer, IActionLogger actionLogger,
            IExceptionLogger exceptionLogger, ISyncItemRemover syncItemRemover, IPathHelper pathHelper,
            ISyncContainerOperationsAdapter syncContainerOperationsAdapter, IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
            : base(unityContainer, actionLogger, exceptionLogger, syncItemRemover, pathHelper, syncContainerOperationsAdapter, envelopeIdToNdSyncContainerTypeConverter)
        {
        }

        /// <summary>
        /// Reported type that tells this action apart from a plain delete, whose behaviour it
        /// otherwise inherits.
        /// </summary>
        public override PullActionType Type => PullActionType.Purge;

        protected override void DeleteNdContainerFolder(NdContainer ndContainerToDelete, INdSyncStorage ndSyncStorage)
        {
            // Replaces the base step: the remover takes the container and its child containers in
            // one call, and the true flag marks the container as deleted on the web.
            this.SyncItemRemover.DeleteNdContainerWithChildContainers(ndContainerToDelete, ndSyncStorage, isContainerDeletedOnWeb: true);
        }
    }
}

/*
 * Unsyncs a container by reusing the whole delete-container pull flow of
 * DeleteContainerPullAction, changing only the step that removes the container folder. That step
 * calls SyncItemRemover.DeleteNdContainerFolder with false as its third argument, and the action
 * reports itself as PullActionType.Unsync.
 */
using System;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class UnsyncContainerPullAction : DeleteContainerPullAction
    {
        public UnsyncContainerPullAction(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            ISyncItemRemover syncItemRemover,
            IPathHelper pathHelper,
            ISyncContainerOperationsAdapter syncContainerOperationsAdapter,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
            : base(
                unityContainer,
                actionLogger,
                exceptionLogger,
                syncItemRemover,
                pathHelper,
                syncContainerOperationsAdapter,
                envelopeIdToNdSyncContainerTypeConverter)
        {
        }

        public override PullActionType Type => PullActionType.Unsync;

        /// <summary>
        /// Every other step of the deletion path comes unchanged from the base class; only this
        /// folder-removal call differs.
        /// </summary>
        protected override void DeleteNdContainerFolder(
            NdContainer ndContainerToDelete,
            INdSyncStorage ndSyncStorage)
        {
            SyncItemRemover.DeleteNdContainerFolder(ndContainerToDelete, ndSyncStorage, false);
        }
    }
}

/*
 * Applies a pulled delete of a container to local sync state. It first tells the
 * container-operations adapter about the delete, then looks up the matching stored container,
 * removes it with its child containers, and checks whether it is really gone. A container that
 * survives, because content that is not yet synced keeps it in place, is marked skipped instead of
 * deleted. When removal succeeds, the remover is asked to clean up ancestor containers. Once a
 * container is found, storage changes are saved whether the action completes, is skipped or
 * throws.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class DeleteContainerPullAction : ContainerPullActionBase
    {
        private readonly IPathHelper pathHelper;
        private readonly ISyncContainerOperationsAdapter syncContainerOperationsAdapter;

        public DeleteContainerPullAction(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            ISyncItemRemover syncItemRemover,
            IPathHelper pathHelper, 
            ISyncContainerOperationsAdapter syncContainerOperationsAdapter,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter) :
            base(unityContainer, actionLogger, exceptionLogger, envelopeIdToNdSyncContainerTypeConverter)
        {
            SyncItemRemover = syncItemRemover;
            this.pathHelper = pathHelper;
            this.syncContainerOperationsAdapter = syncContainerOperationsAdapter;
        }

        public override PullActionType Type => PullActionType.Delete;
        protected ISyncItemRemover SyncItemRemover { get; }

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // Called before the lookup, so the adapter hears of the delete even when no stored
            // container matches and the action ends up skipped.
            this.syncContainerOperationsAdapter.DeleteContainerOperation(ChangeCommand.ItemId, ChangeCommand.UserId, false);
            var ndContainerToDelete = ndSyncStorage.NdContainers.GetTargetNdContainer(ChangeCommand, true, false);
            if (ndContainerToDelete == null)
            {
                // Pull action is not relevant for the synced content
                SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
                return;
            }

            try
            {
                // The local name is copied onto the command before any deletion, so it is set even
                // if a later step throws.
                ChangeCommand.Name = ndContainerToDelete.LocalName;
                // Read before deletion, so the ancestor cleanup below starts from the parent the
                // container had before it was removed.
                var ndParentContainer = ndContainerToDelete.ParentContainer;
                this.DeleteNdContainerFolder(ndContainerToDelete, ndSyncStorage);
                var wasContainerDeleted = this.CheckIfContainerWasDeleted(ndContainerToDelete);

                if (!wasContainerDeleted)
                {
                    SkipReason = PullActionSkipReason.ContainerNotDeletedDueToNotSyncedContentWithinIt;
                    return;
                }

                SyncItemRemover.DeleteAncestorsContainersIfNeeded(ndParentContainer, ndSyncStorage);
            }
            finally
            {
                // Runs whether deletion finished, was skipped as incomplete or threw, so any
                // storage changes already made are persisted.
                ndSyncStorage.SaveChanges();
            }
        }

        protected virtual void DeleteNdContainerFolder(NdContainer ndContainerToDelete, INdSyncStorage ndSyncStorage)
        {
            this.SyncItemRemover.DeleteNdContainerWithChildContainers(ndContainerToDelete, ndSyncStorage, true);
        }

        /// <summary>
        /// Returns true when removal is complete. For a repository with a skipped folder, complete
        /// means no child containers are left. Otherwise it means the container's folder no longer
        /// exists on disk. For example, a folder that still holds unsynced files stays on disk, so
        /// this returns false.
        /// </summary>
        private bool CheckIfContainerWasDeleted(NdContainer ndContainerToDelete)
        {
            if (ndContainerToDelete.IsRepositoryWithSkippedFolder)
            {
                return !ndContainerToDelete.ChildContainers.Any();
            }

            var folderToDeleteFullPath = this.pathHelper.GetFileSystemFullPath(ndContainerToDelete.ContainerLocalPath);
            return !this.pathHelper.DirectoryExists(folderToDeleteFullPath);
        }
        
    }
}

/*
 * Applies a pulled move of a container. It loads the user's stored containers once, finds the
 * moved container and its new parent, and skips the action when either is missing or the parent is
 * unchanged. Otherwise it picks a name that is free in the destination folder, checks the
 * resulting path against length limits and moves the folder on disk. It then rewrites the stored
 * paths, names and parent ids of the container, its child containers, its own sync item and the
 * sync items beneath it. Finally it clears any long-path record for the item and asks the remover
 * to clean up around the old parent.
 */
using System;
using System.IO;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class MoveContainerPullAction : ContainerPullActionBase
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly ISyncItemRemover syncItemRemover;
        private readonly ILongPathExceptionHelper longPathExceptionHelper;

        public MoveContainerPullAction(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            ISyncItemRemover syncItemRemover,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter,
            ILongPathExceptionHelper longPathExceptionHelper) :
            base(unityContainer, actionLogger, exceptionLogger, envelopeIdToNdSyncContainerTypeConverter)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.syncItemRemover = syncItemRemover;
            this.longPathExceptionHelper = longPathExceptionHelper;
        }

        public override PullActionType Type => PullActionType.Move;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // Materialized once, so both lookups below run in memory over the same snapshot of
            // this user's containers.
            var usersNdContainers = ndSyncStorage.NdContainers
                                                 .Where(c => c.UserId == ChangeCommand.UserId)
                                                 .ToList();
            var ndContainerToMove = usersNdContainers.FirstOrDefault(c => c.EnvelopeId == ChangeCommand.ItemId);
            var destinationNdContainer = usersNdContainers.FirstOrDefault(c => c.EnvelopeId == ChangeCommand.ParentContainerId);

            if (this.CheckIfActionShouldBeSkipped(ndContainerToMove, destinationNdContainer))
            {
                return;
            }

            var sourceContainerLocalPath = ndContainerToMove.ContainerLocalPath;
            var sourceContainerFullPath = pathHelper.GetFileSystemFullPath(sourceContainerLocalPath);
            var destinationContainerFullPath = pathHelper.GetFileSystemFullPath(destinationNdContainer.ContainerLocalPath);
            // Avoids a clash with a folder already in the destination, so the stored local name
            // can differ from the original one.
            var uniqueDestinationName = ndSyncFileSystemOperationHelper.GetUniqueLocalName(destinationContainerFullPath, ndContainerToMove.LocalName, false);
            var destinationFullPath = Path.Combine(destinationContainerFullPath, uniqueDestinationName);
            // Path.Combine joins with the platform separator: for example, Docs\Team and Plans
            // give Docs\Team\Plans on Windows.
            var containerDestinationLocalPath = Path.Combine(destinationNdContainer.ContainerLocalPath, uniqueDestinationName);

            // Checked before anything moves on disk, so a path that is too long stops the action
            // with no file system or storage change.
            if (!pathHelper.DoesChangedFolderFitInFileSystemPathLengthLimits(destinationFullPath, sourceContainerLocalPath, containerDestinationLocalPath,
                ChangeCommand.UserId, ndSyncStorage))
            {
                longPathExceptionHelper.ThrowPathTooLongException(null);
                return;
            }

            ndSyncFileSystemOperationHelper.MoveItem(sourceContainerFullPath, destinationFullPath, false, true);

            // Captured before the parent id changes, so the cleanup at the end looks at the
            // container's former parent.
            var oldMovedNdContainerParent = ndContainerToMove.ParentContainer;
            ndContainerToMove.LocalName = uniqueDestinationName;
            ndContainerToMove.ContainerLocalPath = containerDestinationLocalPath;
            // The Nd path is built from NdName, while the local path uses the unique local name
            // chosen above.
            ndContainerToMove.ContainerNdPath = Path.Combine(destinationNdContainer.ContainerNdPath, ndContainerToMove.NdName);
            ndContainerToMove.ParentContainerEnvelopeId = destinationNdContainer.EnvelopeId;
            // Child containers' stored paths are brought in line with the moved container's new
            // paths.
            ndSyncStorage.NdContainers.UpdateChildNdContainersPaths(ndContainerToMove);

            var containerSyncItemToMove = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(ChangeCommand.ItemId, ChangeCommand.UserId).FirstOrDefault();
            if (containerSyncItemToMove != null)
            {
                containerSyncItemToMove.ParentContainerEnvelopeId = destinationNdContainer.EnvelopeId;
                // LocalPath holds the destination parent folder's path, and LocalName holds the
                // folder's own, possibly renamed, name.
                containerSyncItemToMove.LocalPath = destinationNdContainer.ContainerLocalPath;
                containerSyncItemToMove.LocalName = uniqueDestinationName;
            }
            // The old and new container local paths are passed so that this user's items beneath
            // the moved folder get paths under the new location.
            ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(sourceContainerLocalPath, containerDestinationLocalPath, ChangeCommand.UserId);

            // The length check has passed, so any record of this item as not synced because of a
            // long path is removed.
            ndSyncStorage.NotSyncedItems.DeleteLongPathItem(ChangeCommand.ItemId, ChangeCommand.UserId);

            syncItemRemover.DeleteAncestorsContainersIfNeeded(oldMovedNdContainerParent, ndSyncStorage);
        }

        /// <summary>
        /// The checks run in order, so only the first failing condition sets the skip reason. The
        /// result is read from IsSkipped, so it relies on the base reporting a skip once SkipReason
        /// is assigned here.
        /// </summary>
        private bool CheckIfActionShouldBeSkipped(NdContainer ndContainerToMove, NdContainer destinationNdContainer)
        {
            if (ndContainerToMove == null)
            {
                SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
            }
            else if (destinationNdContainer == null)
            {
                SkipReason = PullActionSkipReason.DestinationContainerNotFoundInDatabase;
            }
            else if (ndContainerToMove.ParentContainerEnvelopeId == ChangeCommand.ParentContainerId)
            {
                // Pull action is not relevant for the synced content
                SkipReason = PullActionSkipReason.MoveActionToTheSameContainer;
            }

            return this.IsSkipped;
        }

    }

}

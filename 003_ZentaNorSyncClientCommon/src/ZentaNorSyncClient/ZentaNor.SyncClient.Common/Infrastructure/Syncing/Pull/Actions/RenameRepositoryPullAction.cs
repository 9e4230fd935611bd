/*
 * Renames repositories. The target is found among the user's repositories by envelope id, its
 * folder sits directly in the sync root folder, and a repository flagged with a skipped folder
 * never has its folder renamed. After the storage rename, child local paths are moved from the old
 * container path to the new one, unless the repository has a skipped folder.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class RenameRepositoryPullAction:RenameContainerPullActionBase
    {
        private readonly INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider;

        public RenameRepositoryPullAction(IUnityContainer unityContainer, IActionLogger actionLogger, IExceptionLogger exceptionLogger, IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, IPathHelper pathHelper, ILongPathExceptionHelper longPathExceptionHelper, IDirectoryAccessManager directoryAccessManager, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper, INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider)
            : base(unityContainer, actionLogger, exceptionLogger, envelopeIdToNdSyncContainerTypeConverter, pathHelper, longPathExceptionHelper, directoryAccessManager, ndSyncFileSystemOperationHelper)
        {
            this.ndSyncRootFolderLocationProvider = ndSyncRootFolderLocationProvider;
        }

        protected override NdContainer GetTargetNdContainer(INdSyncStorage ndSyncStorage)
        {
            // FirstOrDefault returns null when no repository matches, which the base turns into an
            // ItemNotFoundInDatabase skip.
            return ndSyncStorage.NdContainers.GetRepositories(ChangeCommand.UserId)
                .FirstOrDefault(repo => repo.EnvelopeId == ChangeCommand.ItemId);
        }

        protected override string GetParentFolderFullPath()
        {
            return ndSyncRootFolderLocationProvider.NdSyncRootFolderPath;
        }

        protected override bool CheckIfContainerFolderShouldBeRenamed()
        {
            // The skipped-folder flag short-circuits, so the base's name comparison runs only for
            // repositories with a real folder.
            return !NdContainerToRename.IsRepositoryWithSkippedFolder &&
                   base.CheckIfContainerFolderShouldBeRenamed();
        }

        protected override void RenameContainerInStorage(INdSyncStorage ndSyncStorage)
        {
            // The old path is read before RenameContainer so the child update below can map it to
            // the container's path after the rename.
            var ndContainerCurrentLocalPath = NdContainerToRename.ContainerLocalPath;
            ndSyncStorage.NdContainers.RenameContainer(NdContainerToRename, ContainerNewLocalName, ChangeCommand.Name);

            // No folder was renamed on disk in this case, so child paths are left as they are.
            if (NdContainerToRename.IsRepositoryWithSkippedFolder)
            {
                return;
            }

            ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(ndContainerCurrentLocalPath,
                NdContainerToRename.ContainerLocalPath, NdContainerToRename.UserId);
        }
    }
}

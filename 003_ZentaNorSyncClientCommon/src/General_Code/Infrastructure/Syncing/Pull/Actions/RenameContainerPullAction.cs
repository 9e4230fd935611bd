/*
 * Applies a container rename pulled from the server to local storage. It fills three steps of the
 * base rename action: finding the stored container named by the change command, giving the parent
 * folder on disk, and rewriting the stored records once the new name is known. The storage step
 * renames the container, copies its new names into its sync item, moves stored child paths from
 * the old container path to the new one, and drops the long-path not-synced record for the item.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    using System.IO;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.SyncClient.Common.DAL;
    using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
    using ZentaNor.SyncClient.Common.DAL.Models;
    using ZentaNor.SyncClient.Common.Helpers;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using Microsoft.Practices.Unity;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

    public class RenameContainerPullAction : RenameContainerPullActionBase
    {
        public RenameContainerPullAction(IUnityContainer unityContainer, IActionLogger actionLogger,
            IExceptionLogger exceptionLogger, IPathHelper pathHelper, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IDirectoryAccessManager directoryAccessManager, ILongPathExceptionHelper longPathExceptionHelper, IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
            : base(unityContainer, actionLogger, exceptionLogger, envelopeIdToNdSyncContainerTypeConverter, pathHelper, longPathExceptionHelper, directoryAccessManager, ndSyncFileSystemOperationHelper)
        {
        }

        protected override NdContainer GetTargetNdContainer(INdSyncStorage ndSyncStorage)
        {
            // The two flags are passed to the NdContainers extension as they stand.
            var ndContainerToRename = ndSyncStorage.NdContainers.GetTargetNdContainer(
                ChangeCommand, true, false);
            return ndContainerToRename;
        }

        protected override string GetParentFolderFullPath()
        {
            // Example: a container at Root\A\B yields Root\A, and the path helper turns that into
            // the file-system full path of the parent folder.
            var parentContainerPath = Path.GetDirectoryName(this.NdContainerToRename.ContainerLocalPath);
            var fileSystemLongPath = this.PathHelper.GetFileSystemFullPath(parentContainerPath);
            return fileSystemLongPath;
        }

        protected override void RenameContainerInStorage(INdSyncStorage ndSyncStorage)
        {
            // The path read after RenameContainer is passed below as the new path, so the old
            // value has to be captured before the rename.
            var oldContainerPath = this.NdContainerToRename.ContainerLocalPath;
            ndSyncStorage.NdContainers.RenameContainer(this.NdContainerToRename, this.ContainerNewLocalName, this.ChangeCommand.Name);
            var syncItem = ndSyncStorage.SyncItems.GetNdContainerSyncItem(this.NdContainerToRename);
            // A container may have no sync item; then only the container row and the child paths
            // are updated.
            if (syncItem != null)
            {
                syncItem.LocalName = this.NdContainerToRename.LocalName;
                syncItem.NdName = this.NdContainerToRename.NdName;
                syncItem.ItemHasTooLongName = this.NdContainerToRename.ItemHasTooLongName;
            }

            // Uses the old and new container paths for this user so the stored child paths follow
            // the renamed folder.
            ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(
                oldContainerPath, this.NdContainerToRename.ContainerLocalPath, this.NdContainerToRename.UserId);
            ndSyncStorage.NotSyncedItems.DeleteLongPathItem(this.ChangeCommand.ItemId, this.ChangeCommand.UserId);
        }
    }
}

/*
 * Renames a container's local folder and its storage record when a pulled change command carries a
 * new name. ExecutePullAction loads the target through a subclass hook and skips if it is missing
 * or its server name already equals the command's name. It then works out a file-system-safe local
 * name. If that name differs from the current one, it picks a unique path that fits the length
 * limits and renames the folder while its directory locks are lifted. Storage is renamed last
 * through another hook, and NdContainerToRename and ContainerNewLocalName carry state between
 * these steps.
 */
using System;
using System.IO;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public abstract class RenameContainerPullActionBase : ContainerPullActionBase
    {
        private readonly ILongPathExceptionHelper longPathExceptionHelper;
        private readonly IDirectoryAccessManager directoryAccessManager;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;

        protected RenameContainerPullActionBase(IUnityContainer unityContainer, IActionLogger actionLogger, IExceptionLogger exceptionLogger,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, IPathHelper pathHelper,
            ILongPathExceptionHelper longPathExceptionHelper, IDirectoryAccessManager directoryAccessManager, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper)
            : base(unityContainer, actionLogger, exceptionLogger, envelopeIdToNdSyncContainerTypeConverter)
        {
            PathHelper = pathHelper;
            this.longPathExceptionHelper = longPathExceptionHelper;
            this.directoryAccessManager = directoryAccessManager;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
        }

        protected IPathHelper PathHelper { get; }
        /// <summary>
        /// Set at the start of ExecutePullAction; a null value means the container is not in
        /// storage and the action is skipped.
        /// </summary>
        protected NdContainer NdContainerToRename { get; private set; }
        /// <summary>
        /// First holds the computed safe name, then is overwritten by the unique folder name if the
        /// folder is actually renamed.
        /// </summary>
        protected string ContainerNewLocalName { get; private set; }

        public override PullActionType Type => PullActionType.Rename;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            NdContainerToRename = GetTargetNdContainer(ndSyncStorage);

            // Both skip cases return before any naming, file or storage work.
            if (CheckIfActionShouldBeSkipped())
            {
                return;
            }

            ContainerNewLocalName = GetContainerNewLocalName(NdContainerToRename);

            // When only the local folder name is unchanged, SkipReason is set but execution
            // continues, so the new server name is still written to storage.
            if (CheckIfContainerFolderShouldBeRenamed())
            {
                string renamedContainerFolderFullPath;
                // Each pass asks for a fresh unique name under the parent folder, and the loop
                // repeats while the candidate directory already exists. A candidate that breaks
                // the path length limits goes to ThrowPathTooLongException, and the return after
                // it stops the method before any rename.
                do
                {
                    renamedContainerFolderFullPath = GetUniqueFullPathToRenamedContainer();

                    if (!PathHelper.DoesChangedFolderFitInFileSystemPathLengthLimits(renamedContainerFolderFullPath,
                            NdContainerToRename.ContainerLocalPath, PathHelper.GetRootDocPath(renamedContainerFolderFullPath),
                            NdContainerToRename.UserId, ndSyncStorage))
                    {
                        longPathExceptionHelper.ThrowPathTooLongException();
                        return;
                    }
                }
                while (PathHelper.DirectoryExists(renamedContainerFolderFullPath));

                // The unique name can differ from the computed one, for example by an added
                // suffix, so it is written back for RenameContainerInStorage to record.
                ContainerNewLocalName = Path.GetFileName(renamedContainerFolderFullPath);
                RenameContainerFolder(renamedContainerFolderFullPath);
            }
            else
            {
                SkipReason = PullActionSkipReason.ItemNameNotChanged;
            }

            RenameContainerInStorage(ndSyncStorage);
        }

        /// <summary>
        /// Subclass hooks: find the container for ChangeCommand (null leads to a skip), give the
        /// folder that holds the container, and persist the new names.
        /// </summary>
        protected abstract NdContainer GetTargetNdContainer(INdSyncStorage ndSyncStorage);
        protected abstract string GetParentFolderFullPath();
        protected abstract void RenameContainerInStorage(INdSyncStorage ndSyncStorage);

        /// <summary>
        /// Case-insensitive: a change only in letter case, such as Docs to docs, leaves the folder
        /// untouched. Subclasses can override this to add conditions.
        /// </summary>
        protected virtual bool CheckIfContainerFolderShouldBeRenamed()
        {
            return !ContainerNewLocalName.Equals(NdContainerToRename.LocalName, StringComparison.OrdinalIgnoreCase);
        }

        private bool CheckIfActionShouldBeSkipped()
        {
            if (NdContainerToRename == null)
            {
                SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
            }
            else if (NdContainerToRename.NdName == ChangeCommand.Name)
            {
                SkipReason = PullActionSkipReason.ItemNameNotChanged;
            }

            // The result comes from the inherited IsSkipped, not directly from the branches above.
            return IsSkipped;
        }

        /// <summary>
        /// Resets the too-long flag on the container. If the command's name is too long even with
        /// long path support, it truncates the name using the item identifier, adapts it to the
        /// parent folder and sets the flag. If a directory with that name already exists, an
        /// iterator is added. Every result is finally passed through GetFileSystemName for the
        /// parent folder.
        /// </summary>
        private string GetContainerNewLocalName(NdContainer ndContainerInfo)
        {
            ndContainerInfo.ItemHasTooLongName = false;

            var parentFolderFullPath = GetParentFolderFullPath();
            var containerNewName = ChangeCommand.Name;
            if (PathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(containerNewName, false))
            {
                var truncatedContainerName = PathHelper.GetTruncatedName(containerNewName, ChangeCommand.ItemIdentifier, false);
                containerNewName = PathHelper.GetFileSystemName(truncatedContainerName, parentFolderFullPath);

                ndContainerInfo.ItemHasTooLongName = true;

                var fullPathWithNewContainerName = PathHelper.CombinePathAndName(parentFolderFullPath, containerNewName);
                if (PathHelper.DirectoryExists(fullPathWithNewContainerName))
                {
                    containerNewName = PathHelper.GetFullPathWithIterator(fullPathWithNewContainerName, ndContainerInfo);
                }
            }

            return PathHelper.GetFileSystemName(containerNewName, parentFolderFullPath);
        }

        /// <summary>
        /// Calls GetParentFolderFullPath again on every loop pass and joins the parent with a name
        /// the file system helper makes unique there.
        /// </summary>
        private string GetUniqueFullPathToRenamedContainer()
        {
            var containerFolderParentFolderFullPath = GetParentFolderFullPath();
            var validFolderName = ndSyncFileSystemOperationHelper.GetUniqueLocalName(containerFolderParentFolderFullPath, ContainerNewLocalName, false);

            return Path.Combine(containerFolderParentFolderFullPath, validFolderName);
        }

        /// <summary>
        /// UnlockDirectories returns a disposable that stays active for the using block, and both
        /// the rename and the relock happen inside it.
        /// </summary>
        private void RenameContainerFolder(string containerFolderNewFullPath)
        {
            using (directoryAccessManager.UnlockDirectories(NdContainerToRename))
            {
                var containerFolderCurrentFullPath = PathHelper.GetFileSystemFullPath(NdContainerToRename.ContainerLocalPath);
                ndSyncFileSystemOperationHelper.RenameItem(containerFolderCurrentFullPath, containerFolderNewFullPath, isFile: false);

                // Relocking uses the new path, because the old path no longer exists after the
                // rename; containers that should not be locked stay unlocked.
                if (NdContainerToRename.ShouldContainerFolderBeLocked)
                {
                    directoryAccessManager.LockDirectory(containerFolderNewFullPath, NdContainerToRename.ContainerType);
                }
            }
        }
    }
}

/*
 * Locks and unlocks sync folders by delegating to the static DirectoryAccessManager, and adds two
 * bulk operations. UnlockDirectories opens a container's folder and its parent for a temporary
 * change and returns a disposable that locks them again. LockAllDirectories walks a folder and its
 * immediate children and matches them to the logged-in user's containers in the sync database. It
 * then locks the matched folders that should be locked. Container types are forwarded unchanged,
 * with null for the sync root.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class DirectoryAccessManagerWrapper : IDirectoryAccessManager
    {
        private readonly IPathHelper pathHelper;
        private readonly IUserAdapter userAdapter;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider;
        private readonly IEnvironmentHelper environmentHelper;

        public DirectoryAccessManagerWrapper(IPathHelper pathHelper, 
            IUserAdapter userAdapter,
            INdSyncStorageProvider ndSyncStorageProvider,
            INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider,
            IEnvironmentHelper environmentHelper)
        {
            this.pathHelper = pathHelper;
            this.userAdapter = userAdapter;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.ndSyncRootFolderLocationProvider = ndSyncRootFolderLocationProvider;
            this.environmentHelper = environmentHelper;
        }

        public void LockDirectory(string fullFolderPath, NdSyncContainerType? containerType = null)
        {
            DirectoryAccessManager.LockDirectory(fullFolderPath, containerType);
        }

        public void UnlockDirectory(string fullFolderPath, NdSyncContainerType? containerType = null)
        {
            DirectoryAccessManager.UnlockDirectory(fullFolderPath, containerType);
        }

        public bool IsFolderLockedByNdSync(string folderPath)
        {
            return DirectoryAccessManager.IsFolderLockedByNdSync(folderPath);
        }

        /// <summary>
        /// Collects up to two folders: the container's own folder when it should be locked, plus
        /// either the sync root or a lockable parent container's folder. For example, root\A\B with
        /// a lockable parent unlocks root\A\B and root\A. Only existing folders are unlocked.
        /// </summary>
        public IDisposable UnlockDirectories(NdContainer ndContainer)
        {
            string fileSystemFullPath = pathHelper.GetFileSystemFullPath(ndContainer.ContainerLocalPath);
            List<Tuple<string, NdSyncContainerType?>> unlockedDirectoriesInfo = new List<Tuple<string, NdSyncContainerType?>>();
            if (ndContainer.ShouldContainerFolderBeLocked)
            {
                unlockedDirectoriesInfo.Add(Tuple.Create(fileSystemFullPath, (NdSyncContainerType?)ndContainer.ContainerType));
            }

            string parentFolderFullPath = Path.GetDirectoryName(fileSystemFullPath);
            if (parentFolderFullPath == pathHelper.NdSyncRootFolderPath)
            {
                unlockedDirectoriesInfo.Add(Tuple.Create<string, NdSyncContainerType?>(pathHelper.NdSyncRootFolderPath, null));
            }
            else
            {
                NdContainer parentNdContainer = ndContainer.ParentContainer;
                if (parentNdContainer?.ShouldContainerFolderBeLocked == true)
                {
                    unlockedDirectoriesInfo.Add(Tuple.Create(parentFolderFullPath, (NdSyncContainerType?)parentNdContainer.ContainerType));
                }
            }

            // The Where is deferred, so the existence check runs again when the disposable
            // relocks, and a folder deleted meanwhile is skipped then too.
            IEnumerable<Tuple<string, NdSyncContainerType?>> unlockedDirectories =
                unlockedDirectoriesInfo.Where(directoryInfo => pathHelper.DirectoryExists(directoryInfo.Item1));
            foreach (Tuple<string, NdSyncContainerType?> directoryInfo in unlockedDirectories)
            {
                UnlockDirectory(directoryInfo.Item1, directoryInfo.Item2);
            }

            // Disposing the result restores the locks; if it is never disposed, nothing relocks.
            return Disposable.Create(() =>
            {
                foreach (Tuple<string, NdSyncContainerType?> directoryInfo in unlockedDirectories)
                {
                    LockDirectory(directoryInfo.Item1, directoryInfo.Item2);
                }
            });
        }

        /// <summary>
        /// An already locked root returns at once, so its children are not visited.
        /// </summary>
        public void LockAllDirectories(string rootFolderPath)
        {
            if (IsFolderLockedByNdSync(rootFolderPath))
            {
                return;
            }

            List<string> foldersPaths = new List<string> { rootFolderPath };
            // The sync root is locked without a container type and removed from the list before
            // the join; any other root is joined like its children.
            if (rootFolderPath == ndSyncRootFolderLocationProvider.NdSyncRootFolderPath)
            {
                LockDirectory(rootFolderPath);
                foldersPaths.Remove(rootFolderPath);
            }

            foldersPaths.AddRange(environmentHelper.EnumerateChildDirectories(rootFolderPath));

            ICollection<NdContainer> ndContainers = GetUserNdContainers();
            // This is an inner join on GetRootDocPath of the folder against the container's local
            // path. A folder with no matching container for this user is never locked, and a path
            // shared by several containers gets one lock call per container.
            var lockedFolders = foldersPaths
                .Join(
                    ndContainers,
                    pathHelper.GetRootDocPath,
                    ndContainer => ndContainer.ContainerLocalPath,
                    (folderFullPath, folderNdContainer) => new
                    {
                        FolderFullPath = folderFullPath,
                        FolderNdContainer = folderNdContainer
                    })
                .Where(folderInfo => environmentHelper.ShouldBeDirectoryLocked(folderInfo.FolderFullPath, folderInfo.FolderNdContainer));
            foreach (var lockedFolderInfo in lockedFolders)
            {
                LockDirectory(lockedFolderInfo.FolderFullPath, lockedFolderInfo.FolderNdContainer.ContainerType);
            }
        }

        /// <summary>
        /// With no logged-in user the list is empty, so LockAllDirectories locks nothing beyond the
        /// sync root. AsNoTracking and ToList load detached entities before the context is
        /// disposed.
        /// </summary>
        private ICollection<NdContainer> GetUserNdContainers()
        {
            string currentUserId = userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(currentUserId))
            {
                return new List<NdContainer>();
            }

            using (var context = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return context.NdContainers
                    .Where(ndContainer => ndContainer.UserId == currentUserId)
                    .AsNoTracking()
                    .ToList();
            }
        }
    }
}

/*
 * Keeps a user's repository folders on disk in line with how many repositories the storage lists
 * for that user. With exactly one repository that is not yet marked as skipped, its cabinet
 * folders are moved out of the repository folder, and that folder is deleted once it is empty.
 * With several repositories, cabinets that sit outside their repository are moved back under a
 * recreated repository folder. Both paths unlock directories, move cabinet folders through
 * MoveCabinets, which rewrites the stored paths of the containers and their sync items and saves
 * the storage, and relock directories in finally blocks. A move that throws IOException makes the
 * whole pass repeat after a warning, until no cabinet fails.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.Properties;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class RepositoryManager: IRepositoryManager
    {
        private readonly IPathHelper pathHelper;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IDirectoryAccessManager directoryAccessManager;
        private readonly IDialogFactory dialogFactory;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IUserAdapter userAdapter;
        private readonly ISynchronizationNotificationManager synchronizationNotificationManager;
        private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;
        /// <summary>
        /// Builds the function that loads a cabinet's tracked sync items inside MoveCabinets.
        /// </summary>
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public RepositoryManager(
            IPathHelper pathHelper, 
            IEnvironmentHelper environmentHelper, 
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper, 
            IDirectoryAccessManager directoryAccessManager, 
            IDialogFactory dialogFactory, 
            INdSyncStorageProvider ndSyncStorageProvider, 
            IUserAdapter userAdapter,
            ISynchronizationNotificationManager synchronizationNotificationManager, 
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, 
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory
        )
        {
            this.pathHelper = pathHelper;
            this.environmentHelper = environmentHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.directoryAccessManager = directoryAccessManager;
            this.dialogFactory = dialogFactory;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.userAdapter = userAdapter;
            this.synchronizationNotificationManager = synchronizationNotificationManager;
            this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
            this.synchronizationFactory = synchronizationFactory;
        }

        /// <summary>
        /// Does nothing when no user is logged in, that is, when the user id is null, empty or
        /// whitespace.
        /// </summary>
        public void ArrangeRepositoriesFolders()
        {
            var userId = userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(userId))
            {
                return;
            }

            // The storage is disposed when this method returns, so every change below is saved
            // through it before then. ChildContainers is eagerly loaded so both branches can read
            // the cabinets from the materialized list.
            using var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage();
            var repositories = ndSyncStorage.NdContainers.GetRepositories(userId)
                .Include(ndContainer => ndContainer.ChildContainers).ToList();
            var repositoriesCount = repositories.Count;

            var repositoryWithSkippedFolder = repositories.FirstOrDefault(repo => repo.IsRepositoryWithSkippedFolder);
            // Zero repositories, or a single repository that is already marked as skipped, leave
            // everything as it is. One unmarked repository is flattened, and two or more trigger a
            // restore.
            if (repositoriesCount == 1 && repositoryWithSkippedFolder == null)
            {
                var repositoryToSkip = repositories.First();
                SkipRepositoryFolder(repositoryToSkip, ndSyncStorage);
            }
            else if (repositoriesCount > 1)
            {
                RestoreSkippedRepositoryFolder(repositories, ndSyncStorage);
            }
        }

        private void SkipRepositoryFolder(NdContainer repositoryToSkip, INdSyncStorage ndSyncStorage)
        {
            var repositoryToSkipFullPath = pathHelper.GetFileSystemFullPath(repositoryToSkip.ContainerLocalPath);
            // A repository with no folder on disk has nothing to move, so no change is saved.
            if (!pathHelper.DirectoryExists(repositoryToSkipFullPath))
            {
                return;
            }

            var cabinetsWithMoveFailed = new List<NdContainer>();
            // Each pass after a failed one first shows a warning. The loop repeats until
            // MoveCabinets reports no failed cabinet.
            do
            {
                if (cabinetsWithMoveFailed.Any())
                {
                    ShowMoveFailedMessageBox();
                }

                try
                {
                    directoryAccessManager.UnlockDirectory(pathHelper.NdSyncRootFolderPath);
                    directoryAccessManager.UnlockDirectory(repositoryToSkipFullPath, repositoryToSkip.ContainerType);

                    // Only cabinets whose stored local path still starts with the repository's
                    // path are moved. The query is built anew on each pass.
                    var directCabinetsToMove = repositoryToSkip.ChildContainers
                        .Where(cabinet => cabinet.ContainerLocalPath.StartsWith(repositoryToSkip.ContainerLocalPath));
                    // The new item path drops the first path segment: "Repo\Cabinet\a.txt" becomes
                    // "Cabinet\a.txt". With no separator, IndexOf returns -1, the substring starts
                    // at 0 and the path is kept whole.
                    cabinetsWithMoveFailed =
                        MoveCabinets(string.Empty, 
                            directCabinetsToMove, 
                            (syncItem) => syncItem.LocalPath.Substring(syncItem.LocalPath.IndexOf(Path.DirectorySeparatorChar) + 1), 
                            ndSyncStorage
                        );

                    if (!environmentHelper.ContainsChildDirectories(repositoryToSkipFullPath))
                    {
                        // Repository does not contain child directories -> can be deleted
                        ndSyncFileSystemOperationHelper.DeleteItem(repositoryToSkipFullPath, false);
                        // The cleared local path is saved before the finally block relocks the
                        // folders.
                        repositoryToSkip.ContainerLocalPath = string.Empty;

                        ndSyncStorage.SaveChanges();
                    }
                }
                finally
                {
                    // The sync root is always relocked. The repository tree is relocked only while
                    // its folder still exists and is not already locked, so a deleted folder is
                    // skipped.
                    directoryAccessManager.LockDirectory(pathHelper.NdSyncRootFolderPath);
                    if (pathHelper.DirectoryExists(repositoryToSkipFullPath) &&
                        !directoryAccessManager.IsFolderLockedByNdSync(repositoryToSkipFullPath))
                    {
                        directoryAccessManager.LockAllDirectories(repositoryToSkipFullPath);
                    }
                }
            } while (cabinetsWithMoveFailed.Any());
        }

        private void RestoreSkippedRepositoryFolder(IEnumerable<NdContainer> repositories, INdSyncStorage ndSyncStorage)
        {
            // Takes the cabinets of the first repository that has any cabinet for which
            // IsContainerWithinSkippedRepository holds. Only that one repository is restored per
            // call, and an empty list ends the method at once.
            var cabinetsWithSkippedLocalRepository = repositories
                .Select(repo => repo.ChildContainers.Where(IsContainerWithinSkippedRepository))
                .FirstOrDefault(cabinets => cabinets.Any())
                ?.ToList() ?? new List<NdContainer>();

            if (!cabinetsWithSkippedLocalRepository.Any())
            {
                return;
            }

            var skippedRepository = cabinetsWithSkippedLocalRepository.First().ParentContainer;
            // The full path is built from LocalName rather than ContainerLocalPath, because
            // flattening cleared ContainerLocalPath.
            var skippedRepositoryFullPath = pathHelper.GetFileSystemFullPath(skippedRepository.LocalName);
            // Every synchronized tracked item under these cabinets is checked against its future
            // path inside the restored folder. If any path would be too long, a notification is
            // shown and nothing is moved or saved.
            var repositoryChildItemsWithTooLongPath = cabinetsWithSkippedLocalRepository
                .SelectMany(cabinet => ndSyncStorage.SyncItems.GetTrackedChildItemsByPath(cabinet)
                    .Where(i => i.IsSynchronized).ToList()
                )
                .Where(i => CheckIfItemPathWithRestoredRepositoryIsTooLong(i, skippedRepositoryFullPath))
                .ToList();

            if (repositoryChildItemsWithTooLongPath.Any())
            {
                ShowLongPathNotificationForRepositoryChildItems(skippedRepository, repositoryChildItemsWithTooLongPath);
                return;
            }

            // The folder is recreated and ContainerLocalPath is reset to LocalName and saved
            // before any move, because MoveCabinets and the path lambda below both read
            // ContainerLocalPath.
            if (skippedRepository.IsRepositoryWithSkippedFolder && !pathHelper.DirectoryExists(skippedRepositoryFullPath))
            {
                ndSyncFileSystemOperationHelper.CreateNdContainerFolderIfNotExists(skippedRepositoryFullPath, skippedRepository, null);
                skippedRepository.ContainerLocalPath = skippedRepository.LocalName;
                
                ndSyncStorage.SaveChanges();
            }

            var cabinetsWithMoveFailed = new List<NdContainer>();
            do
            {
                if (cabinetsWithMoveFailed.Any())
                {
                    ShowMoveFailedMessageBox();
                }

                try
                {
                    directoryAccessManager.UnlockDirectory(pathHelper.NdSyncRootFolderPath);
                    directoryAccessManager.UnlockDirectory(skippedRepositoryFullPath);
                    cabinetsWithMoveFailed = MoveCabinets(
                        skippedRepository.ContainerLocalPath, 
                        cabinetsWithSkippedLocalRepository,
                        (syncItem) => Path.Combine(skippedRepository.ContainerLocalPath, syncItem.LocalPath), 
                        ndSyncStorage
                    );
                    // Narrows the list to the cabinets that still match, so a retry only retries
                    // the ones that failed.
                    cabinetsWithSkippedLocalRepository = cabinetsWithSkippedLocalRepository
                        .Where(IsContainerWithinSkippedRepository).ToList();
                }
                finally
                {
                    // Relocks both folders even when a move threw something other than
                    // IOException.
                    directoryAccessManager.LockDirectory(skippedRepositoryFullPath);
                    directoryAccessManager.LockDirectory(pathHelper.NdSyncRootFolderPath);
                }
            } while (cabinetsWithMoveFailed.Any());
        }

        private bool IsContainerWithinSkippedRepository(NdContainer ndContainer)
        {
            // Compares the segment counts of the local path and the Nd path. For local "Cabinet"
            // (1) and Nd path "Repo\Cabinet" (2) the difference is -1, so the result is true.
            // Equal depths give false.
            var numberOfSubfoldersWithinSkippedRepository =
                ndContainer.ContainerLocalPath.Split(Path.DirectorySeparatorChar).Length -
                ndContainer.ContainerNdPath.Split(Path.DirectorySeparatorChar).Length;
            return numberOfSubfoldersWithinSkippedRepository != 0;
        }

        private bool CheckIfItemPathWithRestoredRepositoryIsTooLong(SyncItem repositoryChildSyncItem, string skippedRepositoryFullPath)
        {
            // Joins the restored repository path with the item's relative path and lets the path
            // helper judge the length.
            var restoredRepositoryChildItemFullPath = Path.Combine(skippedRepositoryFullPath, repositoryChildSyncItem.RelativePath);
            var isFolderPath = !repositoryChildSyncItem.IsContainer;
            return pathHelper.CheckIfItemPathIsTooLong(restoredRepositoryChildItemFullPath, isFolderPath);
        }

        private void ShowLongPathNotificationForRepositoryChildItems(NdContainer skippedRepository, List<SyncItem> repositoryChildItemsWithTooLongPath)
        {
            var longPathItems = repositoryChildItemsWithTooLongPath
                .Select(childSyncItem => CreateLongPathItemForRepositoryChild(childSyncItem, skippedRepository));
            synchronizationNotificationManager.ShowLongPathItemsNotification(longPathItems.ToList());
        }

        /// <summary>
        /// Builds the notification entry for one item with a Rename action, shown under the
        /// repository's LocalName joined with the item's relative path.
        /// </summary>
        private LongPathItem CreateLongPathItemForRepositoryChild(SyncItem repositoryChildItemWithLongPath, NdContainer skippedRepository)
        {
            var pathWithoutRepository = Path.Combine(skippedRepository.LocalName, repositoryChildItemWithLongPath.RelativePath);
            // A container type is resolved from the envelope id only for containers; other items
            // get null.
            var containerType = !repositoryChildItemWithLongPath.IsContainer
                ? (NdSyncContainerType?)null
                : envelopeIdToNdSyncContainerTypeConverter.GetNdSyncContainerType(repositoryChildItemWithLongPath.EnvelopeId);
            var itemInCompleteSkippedRepository =
                new LongPathItem(repositoryChildItemWithLongPath, PullActionType.Rename, containerType, pathWithoutRepository);
            return itemInCompleteSkippedRepository;
        }

        /// <summary>
        /// Moves each cabinet folder into the destination, then updates its container record and
        /// its sync items' local paths. It returns the cabinets whose move threw IOException; an
        /// empty list means every existing cabinet was moved. A cabinet whose folder is missing is
        /// skipped and not counted as failed.
        /// </summary>
        private List<NdContainer> MoveCabinets(string cabinetsDestinationRelativePath,
            IEnumerable<NdContainer> cabinetsToMove,
            Func<SyncItem, string> newLocalPathCalculationFunc,
            INdSyncStorage ndSyncStorage)
        {
            var cabinetsWithMoveFailed = new List<NdContainer>();
            // For the flattening call the relative path is empty, so this is the full path the
            // path helper gives for an empty relative path.
            var destinationDirectoryRelationPath = pathHelper.GetFileSystemFullPath(cabinetsDestinationRelativePath);
            foreach (var cabinet in cabinetsToMove)
            {
                var cabinetCurrentRelativePath = cabinet.ContainerLocalPath;
                var cabinetCurrentFullPath = pathHelper.GetFileSystemFullPath(cabinetCurrentRelativePath);
                if (!pathHelper.DirectoryExists(cabinetCurrentFullPath))
                {
                    continue;
                }

                var destinationFullPath = Path.Combine(destinationDirectoryRelationPath, cabinet.LocalName);
                try
                {
                    // The whole cabinet tree is unlocked before the move so that the move can go
                    // through.
                    environmentHelper.UnlockAllDirectories(cabinetCurrentFullPath);
                    ndSyncFileSystemOperationHelper.MoveItem(cabinetCurrentFullPath, destinationFullPath, isFile: false);
                }
                catch (IOException)
                {
                    // On a failed move the source tree is relocked and the cabinet is recorded for
                    // retry. Its storage records are left untouched.
                    directoryAccessManager.LockAllDirectories(cabinetCurrentFullPath);
                    cabinetsWithMoveFailed.Add(cabinet);
                    continue;
                }

                // The new local path is the destination relative path joined with LocalName. The
                // Nd path and Nd name are passed through unchanged.
                ndSyncStorage.NdContainers.MoveContainer(cabinet, Path.Combine(cabinetsDestinationRelativePath, cabinet.LocalName),
                    cabinet.ContainerNdPath, cabinet.NdName);

                // The items are looked up by the cabinet's old relative path, captured before
                // MoveContainer ran, so they are found under their pre-move paths.
                var cabinetSyncItemsFunctionModel =
                    new SynchronizationFunctionModel<List<SyncItem>>()
                        .InitModel(ndSyncStorage, typeof(SyncItem), () => ndSyncStorage.SyncItems.GetTrackedChildItemsByPath(cabinetCurrentRelativePath, cabinet.UserId).ToList());
                var function = synchronizationFactory.CreateSynchronizationFunction(cabinetSyncItemsFunctionModel);
                var cabinetSyncItems = function.GetFunction();

                foreach (var syncItem in cabinetSyncItems)
                {
                    // Each item's new local path comes from the caller's rule, either stripping or
                    // prefixing the repository segment.
                    syncItem.LocalPath = newLocalPathCalculationFunc(syncItem);
                }

                // Saving after each cabinet keeps earlier successful moves stored even if a later
                // cabinet fails.
                ndSyncStorage.SaveChanges();

                // The moved tree is locked at its new location.
                directoryAccessManager.LockAllDirectories(destinationFullPath);
            }

            return cabinetsWithMoveFailed;
        }

        private void ShowMoveFailedMessageBox()
        {
            // Shows a warning with only an OK button before a retry pass.
            dialogFactory.ShowMessageBox(Resources.RepositoryReorganizeMessage, Resources.NdSyncCaption,
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}

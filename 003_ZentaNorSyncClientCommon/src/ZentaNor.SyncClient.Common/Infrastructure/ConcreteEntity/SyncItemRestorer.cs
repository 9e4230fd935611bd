/*
 * Restores locally deleted, renamed or shortcut-replaced sync items so that they match the server
 * copy again. Restores work by deleting the item's local storage records and queuing "GET" or
 * "CONTAINER" change commands. For a document or a container, a restore pull synchronization then
 * starts, which is expected to bring the content back. Renames are reverted on disk directly and
 * mirrored into the container and sync-item tables. Storage writes on the sync-item table go
 * through synchronizationFactory actions with RefreshMode.StoreWins rather than calling
 * SaveChanges bare.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class SyncItemRestorer : ISyncItemRestorer
    {
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IDirectoryAccessManager directoryAccessManager;
        private readonly IPathHelper pathHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IChangeCommandsManager changeCommandsManager;
        private readonly IOverlayIconManager overlayIconManager;
        private readonly IPullSynchronizer pullSynchronizer;
        private readonly INdSyncClient ndSyncClient;
        private readonly IActionLogger actionLogger;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Wraps storage reads and writes on the SyncItem table in synchronization functions and
        /// actions; both container restore and record removal depend on it.
        /// </summary>
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public SyncItemRestorer(
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IDirectoryAccessManager directoryAccessManager,
            IPathHelper pathHelper,
            IFileInfoHelper fileInfoHelper,
            IChangeCommandsManager changeCommandsManager,
            IOverlayIconManager overlayIconManager,
            IPullSynchronizer pullSynchronizer,
            INdSyncClient ndSyncClient,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.directoryAccessManager = directoryAccessManager;
            this.pathHelper = pathHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.changeCommandsManager = changeCommandsManager;
            this.overlayIconManager = overlayIconManager;
            this.pullSynchronizer = pullSynchronizer;
            this.ndSyncClient = ndSyncClient;
            this.actionLogger = actionLogger;
            this.exceptionLogger = exceptionLogger;
            this.synchronizationFactory = synchronizationFactory;
        }

        /// <summary>
        /// doesDocumentFileExist picks both the log wording and whether the local record is dropped
        /// first. A file that is still present keeps its record and is only re-downloaded.
        /// </summary>
        public void RestoreDocument(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage, bool doesDocumentFileExist)
        {
            actionLogger.Log(doesDocumentFileExist ? ActionTextHelper.RevertingFileContentFormat : ActionTextHelper.RevertingFileFormat, 
                pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath));

            // A missing file means the record describes nothing on disk, so it is deleted before
            // the restore command is queued. A failure here is logged and does not stop the
            // restore.
            if (!doesDocumentFileExist)
            {
                try
                {
                    RemoveItemFromStorage(documentSyncItem, ndSyncStorage);
                }
                catch (Exception exception)
                {
                    exceptionLogger.Log(exception, true);
                }
            }

            // The command is built from fresh server info, so the continuation does three things
            // in order: it saves the command, logs the cause, then starts the restore pull that
            // consumes it.
            GetUpToDateRestoreChangeCommand(documentSyncItem)
                .ContinueWith(restoreCommand =>
                {
                    changeCommandsManager.SaveChangeCommands(new[] { restoreCommand }, ndSyncStorage);

                    actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, documentSyncItem,
                        "Downloads synced document content from Web and restore");

                    pullSynchronizer.RunRestorePullSynchronization();
                });
        }

        /// <summary>
        /// Looks up the container row from the sync item and hands both to
        /// StoreContainerRestoreCommands. The pull runs only after the commands are stored, so it
        /// sees them.
        /// </summary>
        public void RestoreContainer(SyncItem containerSyncItem, INdSyncStorage ndSyncStorage)
        {
            actionLogger.Log(ActionTextHelper.RevertingFolderFormat, 
                pathHelper.GetFileSystemFullPath(containerSyncItem.RelativePath));

            var containerNdContainer = ndSyncStorage.NdContainers.GetNdContainerForSyncItem(containerSyncItem);

            actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, containerSyncItem, 
                "Restores deleted container folder with all its child synced items");

            StoreContainerRestoreCommands(containerNdContainer, containerSyncItem, ndSyncStorage);

            pullSynchronizer.RunRestorePullSynchronization();
        }

        /// <summary>
        /// Same restore as the SyncItem overload, but found from the container side. The sync item
        /// found here may be null, and StoreContainerRestoreCommands accepts that.
        /// </summary>
        public void RestoreContainer(NdContainer folderNdContainer, INdSyncStorage ndSyncStorage)
        {
            actionLogger.Log(ActionTextHelper.RevertingFolderFormat, 
                pathHelper.GetFileSystemFullPath(folderNdContainer.ContainerLocalPath));

            var containerSyncItem = ndSyncStorage.SyncItems.GetNdContainerSyncItem(folderNdContainer);

            actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, containerSyncItem, 
                "Restores deleted container folder with all its child synced items");

            StoreContainerRestoreCommands(folderNdContainer, containerSyncItem, ndSyncStorage);

            pullSynchronizer.RunRestorePullSynchronization();
        }

        public void RevertFolderName(SyncItem containerSyncItem, string containerFolderCurrentName, INdSyncStorage ndSyncStorage)
        {
            var containerNdContainer = ndSyncStorage.NdContainers.GetNdContainerForSyncItem(containerSyncItem);

            // With no container row there is no server name to revert to, so the call does
            // nothing.
            if (containerNdContainer == null)
            {
                return;
            }

            RevertFolderName(containerNdContainer, containerSyncItem, containerFolderCurrentName, ndSyncStorage);
        }

        public void RevertFolderName(NdContainer folderNdContainer, string containerFolderCurrentName, INdSyncStorage ndSyncStorage)
        {
            // The sync item may be null here. The private overload then skips updating its
            // LocalName and its too-long flag is not set.
            var folderSyncItem = ndSyncStorage.SyncItems.GetNdContainerSyncItem(folderNdContainer);

            RevertFolderName(folderNdContainer, folderSyncItem, containerFolderCurrentName, ndSyncStorage);
        }

        /// <summary>
        /// Renames the folder on disk from containerFolderCurrentName back to the name derived from
        /// NdName. It then moves the container row and all child paths in storage to the new
        /// location, restores the lock if needed and refreshes the overlay icon.
        /// </summary>
        private void RevertFolderName(NdContainer folderNdContainer, SyncItem folderSyncItem, string containerFolderCurrentName, INdSyncStorage ndSyncStorage)
        {
            var containerLocalPath = folderNdContainer.ContainerLocalPath;
            var parentContainerLocalPath = pathHelper.GetFileSystemFullPath(Path.GetDirectoryName(containerLocalPath));

            var oldFilePath = Path.Combine(parentContainerLocalPath, containerFolderCurrentName);

            var ndFolderSystemName = pathHelper.GetFileSystemName(folderNdContainer.NdName, parentContainerLocalPath);
            // The comparison ignores case, so a folder that differs from the server name only in
            // letter case is left alone.
            if (containerFolderCurrentName.Equals(ndFolderSystemName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // A unique name avoids colliding with a sibling that already uses the target name.
            var uniqueLocalFolderName = ndSyncFileSystemOperationHelper.GetUniqueLocalName(parentContainerLocalPath, ndFolderSystemName, false);
            // The first check covers names too long even with long-path support. These get an
            // identifier-based truncated name, and both records are flagged ItemHasTooLongName.
            // The second check only cuts the name to fit the full path and sets no flag.
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(uniqueLocalFolderName, false))
            {
                var truncatedNdFileName = pathHelper.GetTruncatedName(uniqueLocalFolderName, folderNdContainer.Identifier, false);
                uniqueLocalFolderName = pathHelper.GetFileSystemName(truncatedNdFileName, parentContainerLocalPath);

                folderNdContainer.ItemHasTooLongName = true;
                folderSyncItem.ItemHasTooLongName = true;
            }
            else
            {
                var pathForUniqueLocalFolderName = pathHelper.CombinePathAndName(pathHelper.GetFileSystemFullPath(parentContainerLocalPath), uniqueLocalFolderName);
                if (pathHelper.CheckIfItemPathIsTooLong(pathForUniqueLocalFolderName, false))
                {
                    // For example, if the limit for this path works out to 20, only the first 20
                    // characters of the unique name are kept.
                    int maxNameLength = pathHelper.GetLengthOfCharactersAllowedForFileName(pathForUniqueLocalFolderName, false);
                    var truncatedFolderName = uniqueLocalFolderName.Substring(0, maxNameLength);
                    uniqueLocalFolderName = pathHelper.CombinePathAndName(parentContainerLocalPath, truncatedFolderName);
                }
            }

            var newFilePath = Path.Combine(parentContainerLocalPath, uniqueLocalFolderName);

            actionLogger.Log(ActionTextHelper.RevertingFolderNameFormat, oldFilePath, Path.GetFileName(newFilePath));

            // The folder may be locked, so it is unlocked just for the rename. The returned object
            // is disposed right after RenameItem.
            using (directoryAccessManager.UnlockDirectories(folderNdContainer))
            {
                ndSyncFileSystemOperationHelper.RenameItem(oldFilePath, newFilePath, isFile: false);
            }

            // Both storage updates are keyed on the old containerLocalPath, so they must run after
            // the disk rename and before that path is lost.
            var newContainerLocalPath = pathHelper.GetRootDocPath(newFilePath);
            ndSyncStorage.NdContainers.RenameContainer(containerLocalPath, newContainerLocalPath, folderNdContainer.NdName, folderNdContainer.UserId);
            ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(containerLocalPath, newContainerLocalPath, folderNdContainer.UserId);

            if (folderSyncItem != null)
            {
                // LocalName is copied from the container after RenameContainer has run on it.
                folderSyncItem.LocalName = folderNdContainer.LocalName;
            }

            // Locking is applied to the new path because the old path no longer exists.
            if (folderNdContainer.ShouldContainerFolderBeLocked)
            {
                directoryAccessManager.LockDirectory(newFilePath, folderNdContainer.ContainerType);
            }

            overlayIconManager.UpdateOverlayIcon(newFilePath);
        }

        /// <summary>
        /// Renames a document file from documentFileCurrentName back to the file-system form of its
        /// NdName, in the folder given by documentSyncItem.LocalPath. Shortcuts get their shortcut
        /// file name through GetFileOrShortcutName.
        /// </summary>
        public void RevertFileName(SyncItem documentSyncItem, string documentFileCurrentName)
        {
            var parentContainerLocalPath = pathHelper.GetFileSystemFullPath(documentSyncItem.LocalPath);
            var ndFileSystemName = pathHelper.GetFileSystemName(documentSyncItem.NdName, parentContainerLocalPath);
            var ndFileName = pathHelper.GetFileOrShortcutName(ndFileSystemName, documentSyncItem.IsShortcut);

            if (documentFileCurrentName.Equals(ndFileName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Too long even with long paths: the name is replaced by an identifier-based
            // truncation and the item is flagged. Otherwise, if only the full path is too long,
            // the name is cut to the allowed length and the original extension is appended again.
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(ndFileName, true))
            {
                var truncatedNdFileName = pathHelper.GetTruncatedName(ndFileName, documentSyncItem.Identifier, true);
                ndFileName = pathHelper.GetFileSystemName(truncatedNdFileName, parentContainerLocalPath);

                documentSyncItem.ItemHasTooLongName = true;
            }
            else
            {
                var pathForNdFileName = pathHelper.CombinePathAndName(pathHelper.GetFileSystemFullPath(parentContainerLocalPath), ndFileName);
                if (pathHelper.CheckIfItemPathIsTooLong(pathForNdFileName, true))
                {
                    var maxNameLength = pathHelper.GetLengthOfCharactersAllowedForFileName(pathForNdFileName, true);
                    ndFileName = ndFileName.Substring(0, maxNameLength);
                    ndFileName += Path.GetExtension(ndFileSystemName);
                }
            }

            // This second early exit compares the extensionless target name with the current name
            // exactly, including case.
            if (Path.GetFileNameWithoutExtension(ndFileName) == documentFileCurrentName)
            {
                return;
            }

            // The variable named oldFilePath holds the target. It is a unique path for ndFileName
            // in the document's folder, so an existing file with that name is not overwritten.
            var oldFilePath = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(pathHelper.GetFileSystemFullPath(documentSyncItem.LocalPath), ndFileName);

            actionLogger.Log(ActionTextHelper.RevertingFileNameFormat, oldFilePath, documentFileCurrentName);

            var newFilePath = pathHelper.GetFileSystemFullPath(documentSyncItem.LocalPath, documentFileCurrentName);
            // The rename goes from the current file (newFilePath) to the target (oldFilePath).
            ndSyncFileSystemOperationHelper.RenameItem(newFilePath, oldFilePath, isFile: true);

            // LocalName is only set on the entity; this method calls no SaveChanges.
            documentSyncItem.LocalName = Path.GetFileName(oldFilePath);

            overlayIconManager.UpdateOverlayIcon(oldFilePath);
        }

        /// <summary>
        /// Replaces a shortcut with a real copy of the original document. The copy sits in the
        /// shortcut's folder, is named from the shortcut's NdName and carries the original's last
        /// write time.
        /// </summary>
        public void RevertShortcutToDocument(SyncItem documentShortcutSyncItem, SyncItem originalDocumentSyncItem, INdSyncStorage ndSyncStorage)
        {
            var shortcutFilePath = pathHelper.GetFileSystemFullPath(documentShortcutSyncItem.RelativePath);
            var originalDocumentFilePath = pathHelper.GetFileSystemFullPath(originalDocumentSyncItem.RelativePath);

            var shortcutDirectory = Path.GetDirectoryName(shortcutFilePath);

            var documentFileSystemName = pathHelper.GetFileSystemName(documentShortcutSyncItem.NdName, shortcutDirectory);

            // Only the long-path check is applied here. Any truncation flags both the original and
            // the shortcut records.
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(documentFileSystemName, true))
            {
                var truncatedNdFileName = pathHelper.GetTruncatedName(documentFileSystemName, originalDocumentSyncItem.Identifier, true);
                documentFileSystemName = pathHelper.GetFileSystemName(truncatedNdFileName, shortcutDirectory);

                originalDocumentSyncItem.ItemHasTooLongName = true;
                documentShortcutSyncItem.ItemHasTooLongName = true;
            }

            // Combined with overwrite: false, the unique path keeps the copy from replacing any
            // existing file.
            var uniqueFilePath = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(shortcutDirectory, documentFileSystemName);

            ndSyncFileSystemOperationHelper.CopyFile(originalDocumentFilePath, uniqueFilePath, overwrite: false);

            // Copying the timestamp, together with LastModifiedDateUtc below, keeps the copy
            // matching the original's modification time.
            fileInfoHelper.SetLastWriteTimeUtc(uniqueFilePath, fileInfoHelper.GetLastWriteTimeUtc(originalDocumentFilePath));

            documentShortcutSyncItem.LocalName = Path.GetFileName(uniqueFilePath);
            documentShortcutSyncItem.LastModifiedDateUtc = originalDocumentSyncItem.LastModifiedDateUtc;

            ndSyncStorage.SaveChanges();

            // The shortcut is deleted only after the copy and the storage save. If either throws,
            // the shortcut file stays in place.
            ndSyncFileSystemOperationHelper.DeleteItem(shortcutFilePath, isFile: true);
        }

        /// <summary>
        /// Dispatches on IsContainer. Each branch removes local records and, for items that were
        /// synchronized, queues commands for the next sync. It does not start a pull itself.
        /// </summary>
        public void CreateItemOnNextSync(SyncItem syncItem, INdSyncStorage ndSyncStorage)
        {
            if (syncItem.IsContainer)
            {
                CreateContainerOnNextSync(syncItem, ndSyncStorage);
            }
            else
            {
                CreateDocumentOnNextSync(syncItem, ndSyncStorage);
            }
        }

        public void CreateContainerOnNextSync(NdContainer ndContainer, INdSyncStorage ndSyncStorage)
        {
            var containerSyncItem = ndSyncStorage.SyncItems.GetNdContainerSyncItem(ndContainer);

            StoreContainerRestoreCommands(ndContainer, containerSyncItem, ndSyncStorage);
        }

        /// <summary>
        /// A document that was never synchronized has nothing on the server to fetch, so its record
        /// is only removed.
        /// </summary>
        private void CreateDocumentOnNextSync(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            if (!documentSyncItem.IsSynchronized)
            {
                RemoveItemFromStorage(documentSyncItem, ndSyncStorage);
                return;
            }

            // The command is built from the sync item before the record is removed, while its
            // values are still tracked.
            var restoreCommand = CreateRestoreChangeCommand(documentSyncItem);

            RemoveItemFromStorage(documentSyncItem, ndSyncStorage);
            changeCommandsManager.SaveChangeCommands(new[] { restoreCommand }, ndSyncStorage);

            ndSyncStorage.SaveChanges();
        }

        /// <summary>
        /// An unsynchronized container loses only its own record and, through
        /// RemoveOriginalItemFromStorage, its tracked children. Synchronized ones go through the
        /// full container restore.
        /// </summary>
        private void CreateContainerOnNextSync(SyncItem containerSyncItem, INdSyncStorage ndSyncStorage)
        {
            if (!containerSyncItem.IsSynchronized)
            {
                RemoveItemFromStorage(containerSyncItem, ndSyncStorage);
                return;
            }

            var containerNdContainer = ndSyncStorage.NdContainers.GetNdContainerForSyncItem(containerSyncItem);

            StoreContainerRestoreCommands(containerNdContainer, containerSyncItem, ndSyncStorage);
        }

        /// <summary>
        /// Builds restore commands for the container, every child container and each synchronized
        /// child document. It then removes the matching container rows and sync items and saves the
        /// commands. Commands are created first because the removal would discard the data they are
        /// built from.
        /// </summary>
        private void StoreContainerRestoreCommands(NdContainer ndContainer, SyncItem containerSyncItem, INdSyncStorage ndSyncStorage)
        {
            var restoreCommands = new List<ChangeCommand>{ CreateRestoreChangeCommand(ndContainer) };

            var childContainers = ndSyncStorage.NdContainers.GetAllChildNdContainers(ndContainer).ToList();
            restoreCommands.AddRange(childContainers.Select(CreateRestoreChangeCommand));

            // Child sync items are read through a synchronization function with StoreWins, so the
            // list reflects database values.
            var itemsToRemove = new SynchronizationFunctionModel<List<SyncItem>>()
                .InitModel(ndSyncStorage, typeof(SyncItem), () =>
                    ndSyncStorage.SyncItems.GetTrackedChildItemsByPath(ndContainer.ContainerLocalPath, ndContainer.UserId).ToList(), RefreshMode.StoreWins);

            var removedSyncItems = synchronizationFactory.CreateSynchronizationFunction(itemsToRemove)
                .GetFunction();

            // Child documents that never synchronized are removed without a restore command.
            var removedDocumentSyncItems = removedSyncItems.Where(i => !i.IsContainer && i.IsSynchronized);
            restoreCommands.AddRange(removedDocumentSyncItems.Select(CreateRestoreChangeCommand));

            // Union drops duplicates, so the container is removed once even if it also appeared
            // among its children.
            IEnumerable<NdContainer> removedContainers = childContainers.Union(new[] {ndContainer});
            ndSyncStorage.NdContainers.RemoveRange(removedContainers);

            // A null containerSyncItem means only the children are removed. Otherwise it is added,
            // without duplicates.
            removedSyncItems = containerSyncItem == null
                ? removedSyncItems
                : removedSyncItems.Union(new[] { containerSyncItem }).ToList();

            var removeItemsFromTableAction = new SynchronizationActionModel().InitModel(ndSyncStorage, typeof(SyncItem), () =>
            {
                ndSyncStorage.SyncItems.RemoveRange(removedSyncItems);

                // Container commands built from NdContainer carry no IsItemSynchronized flag. The
                // Join matches command ItemId to sync item EnvelopeId and flags only commands
                // whose container sync item was synchronized. For example, a synchronized
                // container item with EnvelopeId "A" marks the command whose ItemId is "A".
                var containerSyncItems = removedSyncItems.Where(i => i.IsContainer && i.IsSynchronized);
                var containerSyncItemsToRestore = restoreCommands.Join(containerSyncItems,
                    command => command.ItemId,
                    syncItem => syncItem.EnvelopeId,
                    (restoreCommand, _) => restoreCommand);

                foreach (var containerSyncItemToRestore in containerSyncItemsToRestore)
                {
                    containerSyncItemToRestore.IsItemSynchronized = true;
                }

                // Saving commands and then calling SaveChanges inside the same action also commits
                // the earlier NdContainers.RemoveRange.
                changeCommandsManager.SaveChangeCommands(restoreCommands, ndSyncStorage);
                ndSyncStorage.SaveChanges();
            }, RefreshMode.StoreWins);

            synchronizationFactory.CreateSynchronizationAction(removeItemsFromTableAction).RunAction();
        }

        /// <summary>
        /// Tries the removal once. On failure it logs the error, re-reads the record by EnvelopeId,
        /// reloads it from the database and tries once more. A second failure propagates, and a
        /// record no longer present ends the attempt silently.
        /// </summary>
        private void RemoveItemFromStorage(SyncItem syncItem, INdSyncStorage ndSyncStorage)
        {
            try
            {
                RemoveOriginalItemFromStorage(syncItem, ndSyncStorage);
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, forcePublishToSplunkIgnoreSettings: true);

                var checkedSyncItem = ndSyncStorage.SyncItems
                    .FirstOrDefault(k => k.EnvelopeId == syncItem.EnvelopeId);

                if (checkedSyncItem != null)
                {
                    ndSyncStorage.Entry(checkedSyncItem).Reload();

                    RemoveOriginalItemFromStorage(checkedSyncItem, ndSyncStorage);
                }
            }
        }

        /// <summary>
        /// Fetches current document info from the server and copies its SyncMod onto a new "GET"
        /// command. The result is only available inside the returned continuation.
        /// </summary>
        private OperationResult<ChangeCommand> GetUpToDateRestoreChangeCommand(SyncItem documentSyncItem)
        {
            return ndSyncClient.GetDocumentInfo(documentSyncItem.EnvelopeId, false)
                .ContinueWith(ndDocumentInfo => 
                {
                    var restoreCommand = CreateRestoreChangeCommand(documentSyncItem);
                    restoreCommand.SyncMod = ndDocumentInfo.DocInfo.SyncMod;

                    return restoreCommand;
                });
        }

        /// <summary>
        /// Containers get "CONTAINER" and everything else gets "GET". Commands built from a sync
        /// item are always flagged as synchronized.
        /// </summary>
        private ChangeCommand CreateRestoreChangeCommand(SyncItem syncItem)
        {
            var restoreCommandType = syncItem.IsContainer ? "CONTAINER" : "GET";
            var restoreCommand = new ChangeCommand(syncItem, restoreCommandType) { IsItemSynchronized = true};

            return restoreCommand;
        }

        private ChangeCommand CreateRestoreChangeCommand(NdContainer ndContainer)
        {
            return new ChangeCommand(ndContainer, "CONTAINER");
        }

        /// <summary>
        /// Removes the sync item and, for a container, its tracked children found by path, then
        /// saves. The removal runs as a synchronization action with StoreWins.
        /// </summary>
        private void RemoveOriginalItemFromStorage(SyncItem syncItem, INdSyncStorage ndSyncStorage)
        {
            var removeItemsFromTableAction = new SynchronizationActionModel().InitModel(ndSyncStorage, typeof(SyncItem), () =>
            {
                ndSyncStorage.SyncItems.Remove(syncItem);

                if(syncItem.IsContainer)
                {
                    var containerSyncItems = ndSyncStorage.SyncItems.GetTrackedChildItemsByPath(syncItem);
                    ndSyncStorage.SyncItems.RemoveRange(containerSyncItems);
                }

                ndSyncStorage.SaveChanges();
            }, RefreshMode.StoreWins);

            synchronizationFactory.CreateSynchronizationAction(removeItemsFromTableAction).RunAction();
        }
    }
}

/*
 * Carries out local file system changes for the sync folder: creating folders, copying, renaming,
 * moving and deleting items, and building shortcuts. Before each change it registers the matching
 * operation with the registered-operations manager. PerformRegisteredFileSystemOperation then runs
 * the change and withdraws those registrations if it throws. Folder creation unlocks a locked
 * parent for the duration of the work and relocks it in a finally block. Container data is read
 * from storage for the logged-in user. Each public operation writes an action log entry only after
 * it succeeds.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Properties;
using Shell32;
using System;
using System.Data.Entity;
using System.IO;
using System.Windows;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncFileSystemOperationHelper : INdSyncFileSystemOperationHelper
    {
        /// <summary>
        /// Yields names such as "Report (2)" from a base name and an index. GetUniqueLocalName
        /// appends any file extension separately.
        /// </summary>
        private const string DuplicatedNameFormat = "{0} ({1})";
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IUserAdapter userAdapter;
        private readonly IPathHelper pathHelper;
        private readonly IAlternateDataStreamManager alternateDataStreamManager;
        private readonly IContainerIconManager containerIconManager;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IActionLogger actionLogger;
        private readonly IDirectoryAccessManager directoryAccessManager;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IFileSystemOperationHelper fileSystemOperationHelper;
        private readonly INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager;

        public NdSyncFileSystemOperationHelper(
            INdSyncStorageProvider ndSyncStorageProvider,
            IUserAdapter userAdapter,
            IPathHelper pathHelper,
            IAlternateDataStreamManager alternateDataStreamManager,
            IContainerIconManager containerIconManager,
            IEnvironmentHelper environmentHelper,
            IDirectoryAccessManager directoryAccessManager,
            IFileInfoHelper fileInfoHelper,
            IFileSystemOperationHelper fileSystemOperationHelper,
            INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager,
            IActionLogger actionLogger)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.userAdapter = userAdapter;
            this.pathHelper = pathHelper;
            this.alternateDataStreamManager = alternateDataStreamManager;
            this.containerIconManager = containerIconManager;
            this.environmentHelper = environmentHelper;
            this.directoryAccessManager = directoryAccessManager;
            this.fileInfoHelper = fileInfoHelper;
            this.fileSystemOperationHelper = fileSystemOperationHelper;
            this.ndSyncRegisteredFileSystemOperationsManager = ndSyncRegisteredFileSystemOperationsManager;
            this.actionLogger = actionLogger;
        }

        /// <summary>
        /// The sync root is created without a storage lookup and with null containers. Any other
        /// path needs a logged-in user, because the container is loaded for its root document path.
        /// The container may be null. Its ParentContainer is usable after the storage context
        /// closes because the query eagerly includes it.
        /// </summary>
        public void CreateNdContainerFolderIfNotExists(string folderFullPath)
        {
            if (folderFullPath == pathHelper.NdSyncRootFolderPath)
            {
                CreateNdContainerFolderIfNotExists(folderFullPath, null, null);
                return;
            }

            string rootDocPath = pathHelper.GetRootDocPath(folderFullPath);
            NdContainer folderNdContainer = GetNdContainerFromStorage(rootDocPath);
            CreateNdContainerFolderIfNotExists(folderFullPath, folderNdContainer, folderNdContainer?.ParentContainer);
        }

        /// <summary>
        /// Returns false and touches no locks when the directory already exists. It returns true
        /// only after the folder is created.
        /// </summary>
        public bool CreateNdContainerFolderIfNotExists(string folderFullPath, NdContainer folderNdContainer, NdContainer parentNdContainer)
        {
            if (pathHelper.DirectoryExists(folderFullPath))
            {
                return false;
            }

            // The sync root gets a desktop.ini with the sync folder icon and is locked right away.
            if (folderFullPath == pathHelper.NdSyncRootFolderPath)
            {
                // We create the nd-shared folder. No locking/unlocking needed
                fileSystemOperationHelper.CreateFolder(folderFullPath);
                ContainerIconManager.CreateDesktopIniFile(folderFullPath, ConstantValues.NdSyncFolderIconIndex);
                directoryAccessManager.LockDirectory(folderFullPath);
                return true;
            }

            // The container type is kept with the path so the parent is relocked with the same
            // type it was unlocked with.
            Tuple<string, NdSyncContainerType?> lockedParentDirectoryInfo = null;
            string parentDirectoryPath = Path.GetDirectoryName(folderFullPath);
            if (environmentHelper.ShouldBeDirectoryLocked(parentDirectoryPath, parentNdContainer))
            {
                lockedParentDirectoryInfo = Tuple.Create(parentDirectoryPath, parentNdContainer?.ContainerType);
            }

            if (lockedParentDirectoryInfo != null)
            {
                // The parent is locked, so we need to unlock it to manipulate inside
                directoryAccessManager.UnlockDirectory(lockedParentDirectoryInfo.Item1, lockedParentDirectoryInfo.Item2);
            }

            try
            {
                // The operation is registered before the folder exists. Only CreateFolder runs
                // inside the wrapped action, so a failure in the icon, stream or lock steps below
                // leaves this registration in place.
                string folderCreationOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterItemCreationOperation(folderFullPath);
                PerformRegisteredFileSystemOperation(() =>
                {
                    fileSystemOperationHelper.CreateFolder(folderFullPath);
                }, folderCreationOperationIdentifier);

                // With no container, the new folder gets no container icon and no "EnvId"
                // alternate data stream.
                if (folderNdContainer != null)
                {
                    containerIconManager.ChangeContainerIcon(folderNdContainer.ContainerType, folderFullPath);
                    alternateDataStreamManager.CreateAltStream(folderFullPath, "EnvId", folderNdContainer.EnvelopeId);
                }

                // ShouldBeDirectoryLocked also receives a null container here, so plain folders
                // can be locked too.
                if (environmentHelper.ShouldBeDirectoryLocked(folderFullPath, folderNdContainer))
                {
                    directoryAccessManager.LockDirectory(folderFullPath, folderNdContainer?.ContainerType);
                }
            }
            finally
            {
                // This runs even when creation throws, so the parent never stays unlocked. The log
                // line below is reached only on success.
                if (lockedParentDirectoryInfo != null)
                {
                    directoryAccessManager.LockDirectory(lockedParentDirectoryInfo.Item1, lockedParentDirectoryInfo.Item2);
                }
            }

            actionLogger.Log(ActionTextHelper.FolderCreatedFormat, folderFullPath);
            return true;
        }

        /// <summary>
        /// The copy is logged only if CopyFileImplementation returns without throwing.
        /// </summary>
        public void CopyFile(string fileSourceFullPath, string fileDestinationFullPath, bool overwrite)
        {
            CopyFileImplementation(fileSourceFullPath, fileDestinationFullPath, overwrite);
            actionLogger.Log(ActionTextHelper.FileCopiedMessageFormat, fileSourceFullPath, fileDestinationFullPath);
        }

        private void CopyFileImplementation(string fileSourceFullPath, string fileDestinationFullPath, bool overwrite)
        {
            string[] registeredOperationsIds;
            // Destination existence is checked before copying. Replacing an existing file
            // registers one update operation. A new file registers a creation and an update. Both
            // are withdrawn together if the copy throws.
            if (pathHelper.FileExists(fileDestinationFullPath))
            {
                // Replacing a file, only need a file updated operation
                string fileUpdatedOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterFileUpdateOperation(fileDestinationFullPath);
                registeredOperationsIds = new[] { fileUpdatedOperationIdentifier };
            }
            else
            {
                // Copying a file, need a file created and a file updated operations
                string fileCreatedOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterItemCreationOperation(fileDestinationFullPath);
                string fileUpdatedOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterFileUpdateOperation(fileDestinationFullPath);

                registeredOperationsIds = new[] { fileCreatedOperationIdentifier, fileUpdatedOperationIdentifier };
            }

            PerformRegisteredFileSystemOperation(() =>
            {
                fileSystemOperationHelper.CopyFile(fileSourceFullPath, fileDestinationFullPath, overwrite);
            }, registeredOperationsIds);
        }

        /// <summary>
        /// Renames register one operation keyed by the new path and use the same move code as
        /// MoveItem. With registerOperationInDb false, the move runs unregistered and is still
        /// logged.
        /// </summary>
        public void RenameItem(string itemOldFullPath, string itemNewFullPath, bool isFile, bool registerOperationInDb = true)
        {
            if (registerOperationInDb)
            {
                string itemRenameOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterItemRenameOperation(itemNewFullPath);
                PerformRegisteredFileSystemOperation(() =>
                {
                    MoveItemImplementation(itemOldFullPath, itemNewFullPath, isFile);
                }, itemRenameOperationIdentifier);
            }
            else
            {
                MoveItemImplementation(itemOldFullPath, itemNewFullPath, isFile);
            }

            actionLogger.Log(isFile ? ActionTextHelper.FileRenamedFormat : ActionTextHelper.FolderRenamedFormat, itemOldFullPath, itemNewFullPath);
        }

        /// <summary>
        /// The removal is registered under the item's own path. Files and folders take different
        /// delete calls below.
        /// </summary>
        public void DeleteItem(string itemFullPath, bool isFile, bool registerOperationInDb = true)
        {
            if (registerOperationInDb)
            {
                string itemDeleteOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterItemRemoveOperation(itemFullPath);
                PerformRegisteredFileSystemOperation(() =>
                {
                    DeleteItemImplementation(itemFullPath, isFile);
                }, itemDeleteOperationIdentifier);
            }
            else
            {
                DeleteItemImplementation(itemFullPath, isFile);
            }

            actionLogger.Log(isFile ? ActionTextHelper.FileDeletedFormat : ActionTextHelper.FolderDeletedFormat, itemFullPath);
        }

        private void DeleteItemImplementation(string itemFullPath, bool isFile)
        {
            if (isFile)
            {
                fileSystemOperationHelper.DeleteFile(itemFullPath);
            }
            else
            {
                // We need to unlock the folder and it's content to get rid of it
                fileSystemOperationHelper.DeleteFolder(itemFullPath, true);
            }
        }

        /// <summary>
        /// Unlike RenameItem, a move registers two operations: a removal at the source and a
        /// creation at the destination. Both are withdrawn if the move fails.
        /// </summary>
        public void MoveItem(string itemSourceFullPath, string itemDestinationFullPath, bool isFile, bool registerOperationInDb = true)
        {
            if (registerOperationInDb)
            {
                string itemRemoveOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterItemRemoveOperation(itemSourceFullPath);
                string itemCreationOperationIdentifier = ndSyncRegisteredFileSystemOperationsManager.RegisterItemCreationOperation(itemDestinationFullPath);
                PerformRegisteredFileSystemOperation(() =>
                {
                    MoveItemImplementation(itemSourceFullPath, itemDestinationFullPath, isFile);
                }, itemRemoveOperationIdentifier, itemCreationOperationIdentifier);
            }
            else
            {
                MoveItemImplementation(itemSourceFullPath, itemDestinationFullPath, isFile);
            }

            actionLogger.Log(isFile ? ActionTextHelper.FileMovedFormat : ActionTextHelper.FolderMovedFormat, itemSourceFullPath, itemDestinationFullPath);
        }

        private void MoveItemImplementation(string itemSourceFullPath, string itemDestinationFullPath, bool isFile)
        {
            if (isFile)
            {
                fileSystemOperationHelper.MoveFile(itemSourceFullPath, itemDestinationFullPath);
            }
            else
            {
                fileSystemOperationHelper.MoveFolder(itemSourceFullPath, itemDestinationFullPath);
            }
        }

        /// <summary>
        /// A custom icon is used only when the target is the sync root, compared
        /// case-insensitively. The icon comes from the entry assembly's file.
        /// </summary>
        public void CreateShortcut(string targetFullPath, string shortcutFullPath, bool registerOperationInDb = true)
        {
            string shortcutIconLocation =
                string.Equals(targetFullPath, pathHelper.NdSyncRootFolderPath, StringComparison.OrdinalIgnoreCase)
                ? System.Reflection.Assembly.GetEntryAssembly().Location
                : null;

            string folderWithShortcut = Path.GetDirectoryName(shortcutFullPath);
            string shortcutName = Path.GetFileName(shortcutFullPath);

            // The registration identifier is not kept, so it is not withdrawn on failure. The
            // cleanup below instead deletes through DeleteItem, which registers a removal when
            // registerOperationInDb is true.
            if (registerOperationInDb)
            {
                ndSyncRegisteredFileSystemOperationsManager.RegisterItemCreationOperation(shortcutFullPath);
            }

            // The Shell namespace finds the shortcut by its file name, so an empty file must exist
            // first. ShellLinkObject.Save then fills it in.
            File.WriteAllBytes(shortcutFullPath, new byte[0]);

            Exception exceptionThrownOnUIThread = null;
            // The Shell COM calls run synchronously on the WPF application's dispatcher, so
            // Application.Current must exist. Any exception is stored and handled on the calling
            // thread after the call returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
                    Folder folder = shell.NameSpace(folderWithShortcut);
                    FolderItem folderItem = folder.Items().Item(shortcutName);
                    ShellLinkObject shellLink = (ShellLinkObject)folderItem.GetLink;
                    shellLink.Path = targetFullPath;
                    shellLink.Description = Resources.NdSyncShortcutDescription;

                    // If the icon path is empty or the file is missing, the link keeps its default
                    // icon.
                    if (!string.IsNullOrWhiteSpace(shortcutIconLocation) && File.Exists(shortcutIconLocation))
                    {
                        shellLink.SetIconLocation(shortcutIconLocation, 0);
                    }

                    shellLink.Save();
                }
                catch (Exception e)
                {
                    exceptionThrownOnUIThread = e;
                }
            });

            // The partly built shortcut file is deleted before the stored exception is rethrown.
            if (exceptionThrownOnUIThread != null)
            {
                DeleteItem(shortcutFullPath, true, registerOperationInDb);
                throw exceptionThrownOnUIThread;
            }
        }

        /// <summary>
        /// The shortcut is deleted and rebuilt, and both steps are registered. Its "EnvId" stream
        /// and last-write time are then restored from the sync item, because the new file has
        /// neither.
        /// </summary>
        public void ChangeShortcutTargetPath(SyncItem shortcutSyncItemInfo, string shortcutNewTargetFullPath)
        {
            string shortcutFullPath = pathHelper.GetFileSystemFullPath(shortcutSyncItemInfo.RelativePath);
            DeleteItem(shortcutFullPath, true);

            CreateShortcut(shortcutNewTargetFullPath, shortcutFullPath);
            alternateDataStreamManager.CreateAltStream(shortcutFullPath, "EnvId", shortcutSyncItemInfo.EnvelopeId);
            fileInfoHelper.SetLastWriteTimeUtc(shortcutFullPath, shortcutSyncItemInfo.LastModifiedDateUtc);
        }

        /// <summary>
        /// The first candidate is the name itself; duplicates get an index from 1. For files only
        /// the base name is numbered: "Doc.txt" becomes "Doc (1).txt", then "Doc (2).txt". When
        /// IsShortcut accepts the name, two extensions move into the suffix: "Report.pdf.lnk" gives
        /// base "Report" and produces "Report (1).pdf.lnk". Folder names keep any dots: "a.b"
        /// becomes "a.b (1)".
        /// </summary>
        public string GetUniqueLocalName(string fullPathToItem, string itemName, bool isFile)
        {
            int duplicationIndex = 0;
            string initialDocOrShortcutName = itemName;
            string fileExtension = string.Empty;

            if (isFile)
            {
                fileExtension = Path.GetExtension(itemName);
                initialDocOrShortcutName = Path.GetFileNameWithoutExtension(itemName);

                if (environmentHelper.IsShortcut(itemName))
                {
                    fileExtension = Path.GetExtension(initialDocOrShortcutName) + fileExtension;
                    initialDocOrShortcutName = Path.GetFileNameWithoutExtension(initialDocOrShortcutName);
                }
            }

            while (true)
            {
                string itemPath = Path.Combine(fullPathToItem, itemName);
                // Files are checked only against files and folders only against folders, so a
                // same-named item of the other kind does not count as a clash.
                if (isFile && !File.Exists(itemPath)
                    || !isFile && !Directory.Exists(itemPath))
                {
                    return itemName;
                }

                duplicationIndex++;
                itemName = string.Format(DuplicatedNameFormat, initialDocOrShortcutName, duplicationIndex);

                if (isFile)
                {
                    itemName += fileExtension;
                }
            }
        }

        /// <summary>
        /// The path is returned unchanged when no file is found there. Otherwise GetUniqueLocalName
        /// searches again from the initial name.
        /// </summary>
        public string GetUniqueFullPathToFile(string destinationFolderFullPath, string fileInitialName)
        {
            string fileToCheckFullPath = Path.Combine(destinationFolderFullPath, fileInitialName);
            if (pathHelper.FileExists(fileToCheckFullPath))
            {
                string fileToCheckNewName = GetUniqueLocalName(destinationFolderFullPath, fileInitialName, true);
                fileToCheckFullPath = Path.Combine(destinationFolderFullPath, fileToCheckNewName);
            }

            return fileToCheckFullPath;
        }

        /// <summary>
        /// Opens the file with no sharing. Read-only files are opened for reading only, so the
        /// read-only attribute alone does not make a file look in use. A missing file raises
        /// FileNotFoundException, an IOException, and so also returns true. Exceptions outside
        /// IOException, such as UnauthorizedAccessException, propagate to the caller.
        /// </summary>
        public bool FileInUse(string fileFullPath)
        {
            try
            {
                FileAccess fileAccess = (File.GetAttributes(fileFullPath).HasFlag(FileAttributes.ReadOnly)) ? FileAccess.Read : FileAccess.ReadWrite;
                using (new FileStream(fileFullPath, FileMode.Open, fileAccess, FileShare.None))
                {
                    //File is ok. Not in use
                    return false;
                }
            }
            catch (IOException)
            {
                //File in use or doesn't exist
                return true;
            }
        }

        /// <summary>
        /// Recurses up to the first existing ancestor, then creates the directories from the top
        /// down. A root directory, which has no parent, is never created.
        /// </summary>
        public void CreateDirectoryTree(DirectoryInfo directory)
        {
            if (directory.Parent == null)
            {
                return;
            }

            if (!directory.Parent.Exists)
            {
                CreateDirectoryTree(directory.Parent);
            }
            directory.Create();
        }

        /// <summary>
        /// Throws unless a user is logged in. The query is scoped to that user's id, eagerly
        /// includes the parent, and is untracked. The storage is disposed before callers use the
        /// result, and callers treat a null result as no container.
        /// </summary>
        private NdContainer GetNdContainerFromStorage(string containerRelativePath)
        {
            string loggedInUserId = EnsureUserIsLoggedIn();
            using (INdSyncStorage ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return ndSyncStorage.NdContainers
                    .Include(ndContainer => ndContainer.ParentContainer)
                    .AsNoTracking()
                    .GetNdContainerByLocalPath(containerRelativePath, loggedInUserId);
            }
        }

        /// <summary>
        /// An empty or whitespace user id counts as not logged in and raises a plain Exception.
        /// </summary>
        private string EnsureUserIsLoggedIn()
        {
            string loggedInUserId = userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(loggedInUserId))
            {
                throw new Exception("User is not logged in");
            }

            return loggedInUserId;
        }

        /// <summary>
        /// On success the registrations stay in place. On any exception every given identifier is
        /// unregistered in order, and the original exception is rethrown with its stack trace
        /// intact.
        /// </summary>
        private void PerformRegisteredFileSystemOperation(Action fileSystemOperation, params string[] registeredOperationsIds)
        {
            try
            {
                fileSystemOperation();
            }
            catch
            {
                foreach (string registeredOperationIdentifier in registeredOperationsIds)
                {
                    ndSyncRegisteredFileSystemOperationsManager.UnregisterFileSystemOperation(registeredOperationIdentifier);
                }

                throw;
            }
        }
    }
}

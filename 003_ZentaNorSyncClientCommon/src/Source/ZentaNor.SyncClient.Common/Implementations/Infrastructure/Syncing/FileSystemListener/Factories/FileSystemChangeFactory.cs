/*
 * Turns raw directory-change notifications into sync change objects resolved from the Unity
 * container. Both public entry points first derive a relative path from each notification,
 * trimming the name to its byte length and expanding 8.3 short names to long ones. Added and
 * modified events become a modify change if sync storage tracks the path for the current user, and
 * a new-item change otherwise. Renames that look like an Office or Word save sequence take that
 * same route. Removals become delete changes, and all other renames become rename changes.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Factories
{
    public class FileSystemChangeFactory : IFileSystemChangeFactory
    {
        private readonly IUnityContainer unityContainer;
        private readonly IPathHelper pathHelper;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IUserAdapter userAdapter;
        private readonly IActionLogger actionLogger;

        public FileSystemChangeFactory(IUnityContainer unityContainer, IPathHelper pathHelper,
            IEnvironmentHelper environmentHelper, INdSyncStorageProvider ndSyncStorageProvider, IUserAdapter userAdapter,
            IActionLogger actionLogger)
        {
            this.unityContainer = unityContainer;
            this.pathHelper = pathHelper;
            this.environmentHelper = environmentHelper;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.userAdapter = userAdapter;
            this.actionLogger = actionLogger;
        }

        /// <summary>
        /// Handles a single notification. The action code is logged under its FileSystemChangeType
        /// name before dispatch, so an unsupported action still reaches the log before the
        /// NotSupportedException is thrown.
        /// </summary>
        public FileSystemItemChangeInfoBase CreateFileSystemChange(NativeMethods.FILE_NOTIFY_INFORMATION fileSystemChangeInformation)
        {
            var fileSystemChangeRelativePath = GetFileSystemChangeRelativePath(fileSystemChangeInformation);
            actionLogger.Log(ActionTextHelper.FileSystemListenerActionMessage, ((FileSystemChangeType)fileSystemChangeInformation.Action).ToString(),
                fileSystemChangeRelativePath);

            switch (fileSystemChangeInformation.Action)
            {
                // Added and modified share one path. Whether the result is a new or a modify
                // change depends only on the storage lookup, not on which of the two the OS
                // reported.
                case NativeMethods.FILE_ACTION_ADDED:
                case NativeMethods.FILE_ACTION_MODIFIED:
                    return GetCreationOrModifyFileSystemItemChange(fileSystemChangeRelativePath);
                case NativeMethods.FILE_ACTION_REMOVED:
                    return unityContainer.Resolve<DeleteItemFileSystemChangeInfo>().Initialize(fileSystemChangeRelativePath);
                default:
                    throw new NotSupportedException($"Specified file system action type {fileSystemChangeInformation.Action} is not supported");
            }
        }

        /// <summary>
        /// Handles a rename as a pair of old-name and new-name notifications, and it may return a
        /// non-rename change.
        /// </summary>
        public FileSystemItemChangeInfoBase CreateFileSystemChange(NativeMethods.FILE_NOTIFY_INFORMATION renameFileSystemChangeWithOldName, NativeMethods.FILE_NOTIFY_INFORMATION renameFileSystemChangeWithNewName)
        {
            var fileSystemChangeRelativePath = GetFileSystemChangeRelativePath(renameFileSystemChangeWithNewName);
            var fileSystemChangeRelativePathBeforeRenaming = GetFileSystemChangeRelativePath(renameFileSystemChangeWithOldName);

            // Saving through a temporary file ends with a rename onto the real name, so such
            // renames are reported as a change to the target path rather than as a rename. This
            // covers a temporary Office file renamed to a non-temporary name, and a file renamed
            // to a Word backup name with a different extension.
            if (CheckIfMicrosoftOfficeDocumentGetUpdated(fileSystemChangeRelativePathBeforeRenaming, fileSystemChangeRelativePath) ||
                CheckIfWordBackupFileGetUpdated(fileSystemChangeRelativePathBeforeRenaming, fileSystemChangeRelativePath))
                return GetCreationOrModifyFileSystemItemChange(fileSystemChangeRelativePath);

            actionLogger.Log(ActionTextHelper.FileSystemListenerRenameActionMessage, fileSystemChangeRelativePathBeforeRenaming, fileSystemChangeRelativePath);

            return unityContainer.Resolve<RenameItemFileSystemChangeInfo>().Initialize(fileSystemChangeRelativePath, fileSystemChangeRelativePathBeforeRenaming);
        }

        /// <summary>
        /// Every notification path passes through here, so short and long spellings of the same
        /// item yield the same relative path.
        /// </summary>
        private string GetFileSystemChangeRelativePath(NativeMethods.FILE_NOTIFY_INFORMATION fileSystemChange)
        {
            var fileSystemChangeRelativePath = GetFixedFileSystemChangeRelativePath(fileSystemChange);

            if (pathHelper.CheckIfShortFileSystemPath(fileSystemChangeRelativePath))
                fileSystemChangeRelativePath = GetLongFileSystemRelativePath(fileSystemChangeRelativePath);

            return fileSystemChangeRelativePath;
        }
        private string GetFixedFileSystemChangeRelativePath(NativeMethods.FILE_NOTIFY_INFORMATION fileSystemChange)
        {
            // FileNameLength counts bytes of UTF-16 text, so it is halved to get characters; a
            // length of 20 gives 10 characters. The marshalled FileName can hold more than that,
            // which is why Substring trims it.
            var fileNameCharCount = (int)fileSystemChange.FileNameLength / 2;
            return fileSystemChange.FileName.Substring(0, fileNameCharCount);
        }

        private string GetLongFileSystemRelativePath(string shortFileSystemRelativePath)
        {
            // Short-name expansion works on the full path. The expanded full path is then turned
            // back into a relative one through GetRootDocPath.
            var shortFileSystemFullPath = pathHelper.GetFileSystemFullPath(shortFileSystemRelativePath);
            var longFileSystemFullPath = GetLongFileSystemFullPath(shortFileSystemFullPath);

            return pathHelper.GetRootDocPath(longFileSystemFullPath);
        }

        /// <summary>
        /// If the long-path lookup fails with file-not-found, as it can once the item no longer
        /// exists, only the parent directory is expanded. The last segment is then appended as
        /// reported, possibly still in short form. Any other Win32 error propagates to the caller.
        /// </summary>
        private string GetLongFileSystemFullPath(string shortFileSystemFullPath)
        {
            try
            {
                return pathHelper.GetFileSystemLongPath(shortFileSystemFullPath);
            }
            catch (Win32Exception e) when ((uint)e.NativeErrorCode == NativeMethods.ReturnCodesHelper.WIN32_ERROR_FILE_NOT_FOUND)
            {
                var fileSystemChangeDirectoryPath = Path.GetDirectoryName(shortFileSystemFullPath);
                return Path.Combine(pathHelper.GetFileSystemLongPath(fileSystemChangeDirectoryPath), Path.GetFileName(shortFileSystemFullPath));
            }
        }

        /// <summary>
        /// Chooses a modify change for paths already in sync storage for the current user, and a
        /// new-item change otherwise. Each choice is logged with its reason.
        /// </summary>
        private FileSystemItemChangeInfoBase GetCreationOrModifyFileSystemItemChange(string itemRelativePath)
        {
            if (CheckIfChangedItemIsTrackedByNdSync(itemRelativePath))
            {
                actionLogger.Log(ActionTextHelper.FileSystemListenerResolveActionMessage,
                    "Changed item is tracked by ndSync (modify item)", itemRelativePath);

                var modifyChange = unityContainer.Resolve<ModifyItemFileSystemChangeInfo>();
                modifyChange.Initialize(itemRelativePath);
                return modifyChange;
            }

            actionLogger.Log(ActionTextHelper.FileSystemListenerResolveActionMessage,
                "Changed item is not tracked by ndSync (Create new item)", itemRelativePath);

            var newItemChange = unityContainer.Resolve<NewItemFileSystemChangeInfo>();
            newItemChange.Initialize(itemRelativePath);
            return newItemChange;
        }
        /// <summary>
        /// Looks up the current user id and queries storage with it; false is passed to ToResult as
        /// the fallback value.
        /// </summary>
        private bool CheckIfChangedItemIsTrackedByNdSync(string itemRelativePath)
        {
            return
                userAdapter.GetCurrentUserId()
                    .ContinueWith(userId => GetItemInfoFromStorage(itemRelativePath, userId) != null).ToResult(false);
        }

        /// <summary>
        /// Opens a storage instance on each call and disposes it before returning. Yields the first
        /// tracked item for the path and user, or null.
        /// </summary>
        private SyncItem GetItemInfoFromStorage(string itemRelativePath, string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
                return ndSyncStorage.SyncItems.GetTrackedItemsByPath(itemRelativePath, userId).FirstOrDefault();
        }

        private bool CheckIfMicrosoftOfficeDocumentGetUpdated(string fileRelativePathBeforeRenaming,
            string renamedFileRelativePath)
        {
            // True only when the old name is a temporary Office file and the new name is not.
            return environmentHelper.IsTemporaryOfficeFile(fileRelativePathBeforeRenaming) &&
                   !environmentHelper.IsTemporaryOfficeFile(renamedFileRelativePath);
        }

        private bool CheckIfWordBackupFileGetUpdated(string filePathBeforeRenaming, string renamedFilePath)
        {
            // True when the new name is a Word backup file and the extension changed, compared
            // case-insensitively; a rename that keeps the same extension does not count.
            return environmentHelper.IsWordBackupFile(renamedFilePath) &&
                   !string.Equals(Path.GetExtension(filePathBeforeRenaming),
                       Path.GetExtension(renamedFilePath),
                       StringComparison.OrdinalIgnoreCase);
        }
    }
}

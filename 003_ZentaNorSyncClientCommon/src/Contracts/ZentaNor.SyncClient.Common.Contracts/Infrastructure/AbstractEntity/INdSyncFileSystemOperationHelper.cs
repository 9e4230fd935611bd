/*
 * Declares local file system operations: folder creation, copy, rename, delete, move, shortcut
 * creation and retargeting, unique naming, in-use checks and directory tree creation. Rename,
 * delete, move and shortcut creation take a registerOperationInDb flag that defaults to true, so a
 * caller that wants to skip that step must pass false explicitly.
 */
using System.IO;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncFileSystemOperationHelper
    {
        void CreateNdContainerFolderIfNotExists(string folderFullPath);
        /// <summary>
        /// This overload also takes the folder's NdContainer and its parent's, and returns a bool,
        /// unlike the void single-argument form above.
        /// </summary>
        bool CreateNdContainerFolderIfNotExists(string folderFullPath, NdContainer folderNdContainer, NdContainer parentNdContainer);
        void CopyFile(string fileSourceFullPath, string fileDestinationFullPath, bool overwrite);
        /// <summary>
        /// The caller supplies isFile, so rename, delete and move are told whether the path names a
        /// file or a folder.
        /// </summary>
        void RenameItem(string itemOldFullPath, string itemNewFullPath, bool isFile, bool registerOperationInDb = true);
        void DeleteItem(string itemFullPath, bool isFile, bool registerOperationInDb = true);
        void MoveItem(string itemSourceFullPath, string itemDestinationFullPath, bool isFile, bool registerOperationInDb = true);
        void CreateShortcut(string targetFullPath, string shortcutFullPath, bool registerOperationInDb = true);
        void ChangeShortcutTargetPath(SyncItem shortcutSyncItemInfo, string shortcutNewTargetFullPath);
        string GetUniqueLocalName(string fullPathToItem, string itemName, bool isFile);
        string GetUniqueFullPathToFile(string destinationFolderFullPath, string fileInitialName);
        bool FileInUse(string fileFullPath);
        void CreateDirectoryTree(DirectoryInfo directory);
    }
}

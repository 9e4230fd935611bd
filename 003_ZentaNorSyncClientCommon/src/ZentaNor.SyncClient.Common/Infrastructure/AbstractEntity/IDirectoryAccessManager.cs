/*
 * Declares locking and unlocking of local directories, for one folder or for all folders under a
 * root, and a check of whether a folder is locked by the sync client. UnlockDirectories returns an
 * IDisposable, so a caller can scope it with a using statement.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IDirectoryAccessManager
    {
        /// <summary>
        /// containerType is nullable and defaults to null, so a caller can lock without knowing the
        /// container type; UnlockDirectory takes the same optional argument.
        /// </summary>
        void LockDirectory(string fullFolderPath, NdSyncContainerType? containerType = null);

        void UnlockDirectory(string fullFolderPath, NdSyncContainerType? containerType = null);

        bool IsFolderLockedByNdSync(string folderPath);

        /// <summary>
        /// Removing read-only attributes on all directories in the container.
        /// </summary>
        IDisposable UnlockDirectories(NdContainer ndContainer);

        void LockAllDirectories(string rootFolderPath);
    }
}

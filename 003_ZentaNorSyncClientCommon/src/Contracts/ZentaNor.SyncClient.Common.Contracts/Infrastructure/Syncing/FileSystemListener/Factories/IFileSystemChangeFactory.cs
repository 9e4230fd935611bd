/*
 * Builds change info from native FILE_NOTIFY_INFORMATION records: one record for a single change,
 * or a pair for a rename, since the native API reports the old and new names as separate records.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Factories
{
    public interface IFileSystemChangeFactory
    {
        FileSystemItemChangeInfoBase CreateFileSystemChange(NativeMethods.FILE_NOTIFY_INFORMATION fileSystemChangeInformation);
        FileSystemItemChangeInfoBase CreateFileSystemChange(NativeMethods.FILE_NOTIFY_INFORMATION renameFileSystemChangeWithOldName,
            NativeMethods.FILE_NOTIFY_INFORMATION renameFileSystemChangeWithNewName);
    }
}

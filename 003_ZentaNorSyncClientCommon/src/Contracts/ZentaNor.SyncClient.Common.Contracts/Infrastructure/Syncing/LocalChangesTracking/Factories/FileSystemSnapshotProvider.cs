/*
 * Declares three ways to take a file system snapshot for a user: the whole tree, a single item by
 * relative path, or one folder's content. Only the single-item form takes no cancellation token.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers
{
    public interface IFileSystemSnapshotProvider
    {
        FileSystemSnapshot GetFileSystemSnapshot(string userId, CancellationToken token);
        FileSystemSnapshot GetItemFileSystemSnapshot(string userId, string itemRelativePath);
        FileSystemSnapshot GetFolderContentSnapshot(string userId, string folderRelativePath, CancellationToken token);
    }
}

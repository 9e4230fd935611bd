/*
 * Mirrors the file system snapshot provider for stored data: a whole snapshot, one item by
 * relative path, or one folder's content. Only the item form takes no cancellation token.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers
{
	public interface IStorageSnapshotProvider
	{
		StorageSnapshot GetStorageSnapshot(string userId, CancellationToken token);
		StorageSnapshot GetStorageSnapshot(string userId, string itemRelativePath);
		StorageSnapshot GetFolderContentSnapshot(string userId, string folderRelativePath, CancellationToken token);
	}
}

/*
 * Tries to get a stable snapshot for a user, returning false when it gets none and passing the
 * snapshot out through an out parameter.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
	public interface IFileSystemSnapshotManager
	{
		bool TryGetStableFileSystemSnapshot(string userId, CancellationToken token, out FileSystemSnapshot fileSystemItemsSnapshot);
	}
}

/*
 * Compares a file system snapshot with a storage snapshot and yields push action infos,
 * cancellable through the token.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
	public interface ISnapshotChangesDetector
	{
		IEnumerable<PushActionInfo> DetectChanges(FileSystemSnapshot fileSystemSnapshot, StorageSnapshot storageSnapshot, CancellationToken token);
	}
}

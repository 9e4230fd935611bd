/*
 * Pairs a file system snapshot with a storage snapshot into per-item matched snapshots, logs
 * through the action logger it is given, and can be cancelled through the token.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
    public interface ISnapshotsMatcher
    {
        ICollection<ItemMatchedSnapshots> GetMatchedSnapshots(FileSystemSnapshot fileSystemSnapshot,
            StorageSnapshot storageSnapshot, AbstractEntity.IActionLogger actionLogger, CancellationToken token);
    }
}

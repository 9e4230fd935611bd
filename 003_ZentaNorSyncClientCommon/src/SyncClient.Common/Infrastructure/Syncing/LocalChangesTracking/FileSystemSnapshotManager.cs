/*
 * Returns a file system snapshot only when two back-to-back provider reads compare equal, retrying
 * the pair a fixed number of times. Cancellation ends the retries and is thrown rather than
 * reported as a failure.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
    public class FileSystemSnapshotManager : IFileSystemSnapshotManager
    {
        /// <summary>
        /// Each attempt costs two provider reads, so five attempts mean at most ten snapshots.
        /// </summary>
        private const int SnapshotCreationMaxAttempts = 5;
        private readonly IFileSystemSnapshotProvider fileSystemSnapshotProvider;

        public FileSystemSnapshotManager(IFileSystemSnapshotProvider fileSystemSnapshotProvider)
        {
            this.fileSystemSnapshotProvider = fileSystemSnapshotProvider;
        }

        public bool TryGetStableFileSystemSnapshot(string userId, CancellationToken token, out FileSystemSnapshot fileSystemItemsSnapshot)
        {
            var attempt = 0;

            // The do-while makes at least one attempt even when the token is already cancelled.
            do
            {
                fileSystemItemsSnapshot = fileSystemSnapshotProvider.GetFileSystemSnapshot(userId, token);

                if (VerifyFileSystemSnapshot(fileSystemItemsSnapshot, userId, token))
                {
                    return true;
                }

                attempt++;
            }
            while (attempt < SnapshotCreationMaxAttempts && !token.IsCancellationRequested);

            // If the loop ended because of cancellation, this throws, so false signals only that
            // the attempts ran out.
            token.ThrowIfCancellationRequested();

            // Drops the last unverified snapshot so callers get null on failure.
            fileSystemItemsSnapshot = null;
            return false;
        }
        
        private bool VerifyFileSystemSnapshot(FileSystemSnapshot fileSystemSnapshot, string userId, CancellationToken token)
        {
            var newFileSystemSnapshot = fileSystemSnapshotProvider.GetFileSystemSnapshot(userId, token);
            var areSnapshotsEqual = fileSystemSnapshot.Equals(newFileSystemSnapshot);

            return areSnapshotsEqual;
        }
    }
}

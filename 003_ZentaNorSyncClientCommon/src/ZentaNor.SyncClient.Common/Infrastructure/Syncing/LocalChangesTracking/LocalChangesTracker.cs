/*
 * Compares two snapshots of the signed-in user's ndSync data: one taken from the disk and one from
 * the local storage. ISnapshotChangesDetector turns their differences into push actions. Three
 * scopes are offered: the whole folder, one item, or the direct content of one folder. Only the
 * whole-folder scan insists on a snapshot that stayed stable while it was taken.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Exceptions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
    /// <summary>
    /// Finds the changes made in the ndSync folder while they were not watched: it matches a stable snapshot of the
    /// file system with a snapshot of the storage and gives the push actions that bring the server up to date.
    /// </summary>
    public class LocalChangesTracker : ILocalChangesTracker
    {
        private readonly IUserAdapter userAdapter;
        private readonly IFileSystemSnapshotManager fileSystemSnapshotManager;
        private readonly IFileSystemSnapshotProvider fileSystemSnapshotProvider;
        private readonly IStorageSnapshotProvider storageSnapshotProvider;
        private readonly ISnapshotChangesDetector snapshotChangesDetector;

        public LocalChangesTracker(IUserAdapter userAdapter, IFileSystemSnapshotManager fileSystemSnapshotManager,
            IFileSystemSnapshotProvider fileSystemSnapshotProvider, IStorageSnapshotProvider storageSnapshotProvider,
            ISnapshotChangesDetector snapshotChangesDetector)
        {
            this.userAdapter = userAdapter;
            this.fileSystemSnapshotManager = fileSystemSnapshotManager;
            this.fileSystemSnapshotProvider = fileSystemSnapshotProvider;
            this.storageSnapshotProvider = storageSnapshotProvider;
            this.snapshotChangesDetector = snapshotChangesDetector;
        }

        public IEnumerable<PushActionInfo> DetectLocalChanges(CancellationToken token)
        {
            // The user id selects whose folder and storage are read. Each call fetches it again.
            var userId = userAdapter.GetLoggedInUserId();

            // The disk is read before the storage. If the folder keeps changing, the scan fails
            // with FileSystemSnapshotException instead of comparing a half-changed tree.
            if (!fileSystemSnapshotManager.TryGetStableFileSystemSnapshot(userId, token, out var fileSystemSnapshot))
            {
                throw new FileSystemSnapshotException("The ndSync folder kept changing while its snapshot was taken.");
            }

            var storageSnapshot = storageSnapshotProvider.GetStorageSnapshot(userId, token);

            // ToList runs the detection now, under this token, instead of leaving a lazy sequence
            // for the caller to enumerate later.
            return snapshotChangesDetector.DetectChanges(fileSystemSnapshot, storageSnapshot, token).ToList();
        }

        public IEnumerable<PushActionInfo> DetectItemLocalChanges(string itemRelativePath)
        {
            var userId = userAdapter.GetLoggedInUserId();

            var fileSystemSnapshot = fileSystemSnapshotProvider.GetItemFileSystemSnapshot(userId, itemRelativePath);
            var storageSnapshot = storageSnapshotProvider.GetStorageSnapshot(userId, itemRelativePath);

            // A single item is compared without cancellation and without the stability check of
            // the full scan.
            return snapshotChangesDetector.DetectChanges(fileSystemSnapshot, storageSnapshot, CancellationToken.None).ToList();
        }

        public IEnumerable<PushActionInfo> DetectFolderContentChanges(string folderRelativePath, CancellationToken token)
        {
            var userId = userAdapter.GetLoggedInUserId();

            // Both snapshots cover the same folder path, so items outside that folder never appear
            // as added or removed.
            var fileSystemSnapshot = fileSystemSnapshotProvider.GetFolderContentSnapshot(userId, folderRelativePath, token);
            var storageSnapshot = storageSnapshotProvider.GetFolderContentSnapshot(userId, folderRelativePath, token);

            return snapshotChangesDetector.DetectChanges(fileSystemSnapshot, storageSnapshot, token).ToList();
        }
    }
}

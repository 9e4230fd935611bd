/*
 * Restores missing "EnvId" alternate data streams on local items that the storage snapshot already
 * holds under an envelope id. EnsureAlternateStreamsArePersisted takes a file system snapshot and
 * a storage snapshot. It pairs local entries that lack an envelope id with not-checked storage
 * entries that have one, matched on relative path and on the directory flag, and writes the
 * storage id into each local item's stream. For files whose write time still matches storage, it
 * also refreshes LastModifiedDateUtc on the tracked sync item, saving all edits once. Failures are
 * logged, both for the whole run and for each item.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency
{
    public class AlternateDataStreamConsistencyManager : IAlternateDataStreamConsistencyManager
    {
        private readonly IFileSystemSnapshotProvider fileSystemSnapshotProvider;
        private readonly IStorageSnapshotProvider storageSnapshotProvider;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IAlternateDataStreamManager alternateDataStreamManager;
        private readonly IPathHelper pathHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public AlternateDataStreamConsistencyManager(IFileSystemSnapshotProvider fileSystemSnapshotProvider, IStorageSnapshotProvider storageSnapshotProvider,
            INdSyncStorageProvider ndSyncStorageProvider, IAlternateDataStreamManager alternateDataStreamManager, IPathHelper pathHelper,
            IFileInfoHelper fileInfoHelper, IExceptionLogger exceptionLogger, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.fileSystemSnapshotProvider = fileSystemSnapshotProvider;
            this.storageSnapshotProvider = storageSnapshotProvider;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.alternateDataStreamManager = alternateDataStreamManager;
            this.pathHelper = pathHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.exceptionLogger = exceptionLogger;
            this.synchronizationFactory = synchronizationFactory;
        }

        public void EnsureAlternateStreamsArePersisted(string userId)
        {
            try
            {
                var fileSystemSnapshot = fileSystemSnapshotProvider.GetFileSystemSnapshot(userId, CancellationToken.None);
                var storageSnapshot = storageSnapshotProvider.GetStorageSnapshot(userId, CancellationToken.None);

                var itemsMissingAlternateStreamsSnapshots = GetTrackedItemsMissingAlternateStreamsSnapshots(fileSystemSnapshot, storageSnapshot).ToList();

                // Returning here avoids opening a storage context when nothing needs repair.
                if (!itemsMissingAlternateStreamsSnapshots.Any())
                {
                    return;
                }

                using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
                {
                    // Loads every non-container item of the user once, so each repaired file is
                    // then looked up in memory instead of by a separate query.
                    var function = new SynchronizationFunctionModel<List<SyncItem>>().InitModel(ndSyncStorage, typeof(SyncItem),
                        () => ndSyncStorage.SyncItems
                            .Where(i => i.UserId == userId && !i.IsContainer)
                            .ToList(), RefreshMode.StoreWins);

                    var trackedFilesSyncItems = synchronizationFactory.CreateSynchronizationFunction(function).GetFunction();

                    foreach (var itemSnapshotFromStorage in itemsMissingAlternateStreamsSnapshots)
                    {
                        PopulateItemMissingAlternateStream(itemSnapshotFromStorage, trackedFilesSyncItems);
                    }

                    ndSyncStorage.SaveChanges();
                }
            }
            catch (Exception exception)
            {
                // A failure anywhere in the body, including building the snapshots or saving, is
                // logged here and does not reach the caller.
                exceptionLogger.Log(exception);
            }
        }

        private IEnumerable<ItemSnapshot> GetTrackedItemsMissingAlternateStreamsSnapshots(FileSystemSnapshot fileSystemSnapshot,
            StorageSnapshot storageSnapshot)
        {
            // With no comparer given, Join matches RelativePath ordinally and case-sensitively.
            // For example, a local "a.txt" with no id and a storage "a.txt" with id X, both files,
            // yield the storage snapshot carrying X, whereas a storage "A.txt" would not join.
            return fileSystemSnapshot.ItemsSnapshotsByRelativePath.Values.Where(snapshot => string.IsNullOrWhiteSpace(snapshot.EnvelopeId))
                .Join(storageSnapshot.GetNotCheckedSnapshots().Where(snapshot => !string.IsNullOrWhiteSpace(snapshot.EnvelopeId)),
                    itemSnapshotFromFileSystem => itemSnapshotFromFileSystem.RelativePath,
                    itemSnapshotFromStorage => itemSnapshotFromStorage.RelativePath,
                    (itemSnapshotFromFileSystem, itemSnapshotFromStorage) => Tuple.Create(itemSnapshotFromFileSystem, itemSnapshotFromStorage))
                .Where(matchedSnapshots => matchedSnapshots.Item1.IsDirectory == matchedSnapshots.Item2.IsDirectory)
                .Select(matchedSnapshots => matchedSnapshots.Item2);
        }

        private void PopulateItemMissingAlternateStream(ItemSnapshot itemSnapshotFromStorage, ICollection<SyncItem> trackedFilesSyncItems)
        {
            try
            {
                var absoluteItemPath = pathHelper.GetFileSystemFullPath(itemSnapshotFromStorage.RelativePath);

                if (!pathHelper.IsPathToFile(absoluteItemPath).HasValue)
                {
                    return;
                }

                var localFileModificationDateTimeUtc = fileInfoHelper.GetLastWriteTimeUtc(absoluteItemPath);
                // The time is read before the stream is written. A mismatch with storage's
                // recorded time marks the file as changed, and its tracked date is then left as
                // is.
                var isLocalFileChanged = !localFileModificationDateTimeUtc.Equals(itemSnapshotFromStorage.ModificationDateTimeUtc);

                // Folders and changed files still get their stream; for them, only the date
                // refresh below is skipped.
                alternateDataStreamManager.CreateAltStream(absoluteItemPath, "EnvId", itemSnapshotFromStorage.EnvelopeId);

                if (itemSnapshotFromStorage.IsDirectory || isLocalFileChanged)
                {
                    return;
                }

                // This lookup ignores case, and the write time is read again after the stream was
                // created.
                var trackedFileSyncItem = trackedFilesSyncItems.FirstOrDefault(file => file.RelativePath.Equals(itemSnapshotFromStorage.RelativePath, StringComparison.OrdinalIgnoreCase));

                if (trackedFileSyncItem != null)
                {
                    trackedFileSyncItem.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(absoluteItemPath);
                }
            }
            catch (Exception exception)
            {
                // A failure on one item is logged and the loop continues, so the remaining items
                // and the final SaveChanges still run.
                exceptionLogger.Log(exception);
            }
        }
    }
}

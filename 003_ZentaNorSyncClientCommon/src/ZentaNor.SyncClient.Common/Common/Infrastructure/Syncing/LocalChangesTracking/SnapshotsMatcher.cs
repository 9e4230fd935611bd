/*
 * Pairs snapshots of local file-system items with snapshots of stored items, so that each pair can
 * later be compared for changes. Candidates are found in three passes, tried in order: same
 * envelope id and parent, then same parent and exact creation time, then same parent and file
 * name. The three passes are lazy LINQ queries that run only when the combined result is
 * materialized. Every pair is built by one factory, which drops pairs where one side is a folder
 * and the other is a file. The logger given to each call is stored on the instance for that
 * factory to use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
    public class SnapshotsMatcher : ISnapshotsMatcher
    {
        /// <summary>
        /// Set on each call before any query runs, because CreateItemMatchedSnapshots reads it
        /// later, while ToList enumerates the queries.
        /// </summary>
        private IActionLogger actionLogger;

        public ICollection<ItemMatchedSnapshots> GetMatchedSnapshots(FileSystemSnapshot fileSystemSnapshot,
            StorageSnapshot storageSnapshot, IActionLogger actionLogger, CancellationToken token)
        {
            this.actionLogger = actionLogger;

            // Results keep the pass order: envelope-id matches first, then creation-date matches,
            // then name matches. Nulls come from CreateItemMatchedSnapshots when the two sides
            // differ in being a folder.
            return GetSnapshotsMatchedByEnvelopeId(fileSystemSnapshot, storageSnapshot)
                .Concat(GetSnapshotsMatchedByCreationDate(fileSystemSnapshot, storageSnapshot))
                .Concat(GetSnapshotsMatchedByName(fileSystemSnapshot, storageSnapshot))
                .WithCancellation(token)
                .Where(matchedSnapshot => matchedSnapshot != null)
                .ToList();
        }

        #region Private Methods

        private IEnumerable<ItemMatchedSnapshots> GetSnapshotsMatchedByEnvelopeId(
            FileSystemSnapshot fileSystemSnapshot, StorageSnapshot storageSnapshot)
        {
            // Produces every pairing of items that share an envelope id and a parent envelope id,
            // before any filtering.
            var matchedSnapshotsByEnvelopeId = MatchSnapshotsByEnvelopeId(fileSystemSnapshot.ItemsSnapshotsByEnvelopeId, storageSnapshot.ItemsSnapshotsByEnvelopeId);

            return FilterMatchedSnapshots(matchedSnapshotsByEnvelopeId)
                .Select(matchedSnapshots => CreateItemMatchedSnapshots(matchedSnapshots.Item1, matchedSnapshots.Item2));
        }

        private IEnumerable<ItemMatchedSnapshots> GetSnapshotsMatchedByCreationDate(
            FileSystemSnapshot fileSystemSnapshot, StorageSnapshot storageSnapshot)
        {
            // Snapshots without a creation time are left out, because a null key could never be
            // matched by exact date.
            var notCheckedFileSystemSnapshots = fileSystemSnapshot.GetNotCheckedSnapshots().Where(snapshot => snapshot.CreationDateTimeUtc.HasValue);
            var notCheckedStorageSnapshots = storageSnapshot.GetNotCheckedSnapshots().Where(snapshot => snapshot.CreationDateTimeUtc.HasValue);

            // Only groups whose parent ids match are joined, so a match never crosses folders.
            var groupedFileSystemSnapshotsByParentContainerId = GroupSnapshotsByParentContainerId(notCheckedFileSystemSnapshots);
            var groupedStorageSnapshotsByParentContainerId = GroupSnapshotsByParentContainerId(notCheckedStorageSnapshots);

            // Within one parent, every file-system snapshot is paired with every storage snapshot
            // of equal time. For example, two local and two stored files created at the same
            // instant give four pairs.
            return groupedFileSystemSnapshotsByParentContainerId
                .Join(groupedStorageSnapshotsByParentContainerId,
                    fileSystemSnapshots => fileSystemSnapshots.Key, storageSnapshots => storageSnapshots.Key,
                    MatchSnapshotsByCreationDate)
                .SelectMany(matchedSnapshots => matchedSnapshots);
        }

        private IEnumerable<ItemMatchedSnapshots> GetSnapshotsMatchedByName(FileSystemSnapshot fileSystemSnapshot,
            StorageSnapshot storageSnapshot)
        {
            // Unlike the date pass, all not-checked snapshots take part here, with or without a
            // creation time.
            var groupedFileSystemSnapshotsByParentContainerId =
                GroupSnapshotsByParentContainerId(fileSystemSnapshot.GetNotCheckedSnapshots());
            var groupedStorageSnapshotsByParentContainerId =
                GroupSnapshotsByParentContainerId(storageSnapshot.GetNotCheckedSnapshots());

            return groupedFileSystemSnapshotsByParentContainerId
                .Join(groupedStorageSnapshotsByParentContainerId,
                    fileSystemSnapshots => fileSystemSnapshots.Key, storageSnapshots => storageSnapshots.Key,
                    MatchSnapshotsByName)
                .SelectMany(matchedSnapshots => matchedSnapshots);
        }

        /// <summary>
        /// Runs a two-level join: the outer join pairs the collections stored under the same
        /// envelope id key, and the inner join pairs their items by parent envelope id. For
        /// example, two local snapshots and one stored snapshot with the same id and parent give
        /// two tuples. Enumerable.Join skips null keys, so an item with no parent id is never
        /// paired here.
        /// </summary>
        private IEnumerable<Tuple<ItemSnapshot, ItemSnapshot>> MatchSnapshotsByEnvelopeId(
            IDictionary<string, ICollection<ItemSnapshot>> fileSystemItemsSnapshotsByEnvelopeId,
            IDictionary<string, ICollection<ItemSnapshot>> storageItemsSnapshotsByEnvelopeId)
        {
            return fileSystemItemsSnapshotsByEnvelopeId
                .Join(storageItemsSnapshotsByEnvelopeId,
                    fileSystemSnapshots => fileSystemSnapshots.Key, storageSnapshots => storageSnapshots.Key,
                    (fileSystemSnapshots, storageSnapshots) => fileSystemSnapshots.Value
                        .Join(storageSnapshots.Value,
                            itemSnapshotFromFileSystem => itemSnapshotFromFileSystem.ParentContainerEnvelopeId,
                            itemSnapshotFromStorage => itemSnapshotFromStorage.ParentContainerEnvelopeId,
                            Tuple.Create))
                .SelectMany(snapshotsMatchedByEnvelopeId => snapshotsMatchedByEnvelopeId);
        }

        private IEnumerable<ItemMatchedSnapshots> MatchSnapshotsByCreationDate(
            IEnumerable<ItemSnapshot> fileSystemSnapshots, IEnumerable<ItemSnapshot> storageSnapshots)
        {
            return fileSystemSnapshots.Join(storageSnapshots, snapshotFromFileSystem => snapshotFromFileSystem.CreationDateTimeUtc,
                snapshotFromStorage => snapshotFromStorage.CreationDateTimeUtc, CreateItemMatchedSnapshots);
        }

        /// <summary>
        /// Compares only the last path segment, so "a/x.txt" and "b/x.txt" share the key "x.txt",
        /// while the caller's parent grouping keeps the match within one folder.
        /// </summary>
        private IEnumerable<ItemMatchedSnapshots> MatchSnapshotsByName(IEnumerable<ItemSnapshot> fileSystemSnapshots,
            IEnumerable<ItemSnapshot> storageSnapshots)
        {
            return fileSystemSnapshots
                .Join(storageSnapshots, snapshotFromFileSystem => Path.GetFileName(snapshotFromFileSystem.RelativePath),
                    snapshotFromStorage => Path.GetFileName(snapshotFromStorage.RelativePath),
                    CreateItemMatchedSnapshots);
        }

        /// <summary>
        /// Groups the pairs by the local item's envelope id joined with its parent id, so that each
        /// group holds all stored candidates for one local item.
        /// </summary>
        private IEnumerable<Tuple<ItemSnapshot, ItemSnapshot>> FilterMatchedSnapshots(
            IEnumerable<Tuple<ItemSnapshot, ItemSnapshot>> matchedSnapshots)
        {
            return matchedSnapshots
                .GroupBy(matchedItemSnapshots => GetItemSnapshotGroupingKey(matchedItemSnapshots.Item1),
                    matchedItemSnapshots => matchedItemSnapshots,
                    (_, matchedItemSnapshotsGroup) => matchedItemSnapshotsGroup)
                .SelectMany(matchedItemSnapshotsGroup => FilterSyncedFileCopySnapshots(matchedItemSnapshotsGroup.ToList()));
        }

        private string GetItemSnapshotGroupingKey(ItemSnapshot itemSnapshot)
        {
            return itemSnapshot.EnvelopeId + itemSnapshot.ParentContainerEnvelopeId;
        }

        private IEnumerable<Tuple<ItemSnapshot, ItemSnapshot>>
            FilterSyncedFileCopySnapshots(ICollection<Tuple<ItemSnapshot, ItemSnapshot>> matchedItemSnapshotsGroup)
        {
            // A single candidate is kept even if its creation times differ.
            if (matchedItemSnapshotsGroup.Count == 1)
            {
                return matchedItemSnapshotsGroup;
            }

            // When one local item has several candidates, drops the candidates that count as
            // copies and keeps the rest, which may be none or more than one.
            return matchedItemSnapshotsGroup.Where(itemSnapshots => !CheckIfSyncedFileCopySnapshot(itemSnapshots.Item1, itemSnapshots.Item2));
        }

        /// <summary>
        /// Counts as a copy only for a file whose stored snapshot has a creation time that differs
        /// from the local one. A missing local time against a present stored time also counts,
        /// because the Equals call then compares a value with null.
        /// </summary>
        private bool CheckIfSyncedFileCopySnapshot(ItemSnapshot itemSnapshotFromFileSystem,
            ItemSnapshot itemSnapshotFromStorage)
        {
            if (itemSnapshotFromFileSystem.IsDirectory)
            {
                return false;
            }

            if (!itemSnapshotFromStorage.CreationDateTimeUtc.HasValue)
            {
                return false;
            }

            return !itemSnapshotFromStorage.CreationDateTimeUtc.Equals(itemSnapshotFromFileSystem.CreationDateTimeUtc);
        }

        private ItemMatchedSnapshots CreateItemMatchedSnapshots(ItemSnapshot itemSnapshotFromFileSystem, ItemSnapshot itemSnapshotFromStorage)
        {
            // A folder paired with a file is not a valid match. Returning null lets the caller
            // filter the pair out.
            if (itemSnapshotFromFileSystem.IsDirectory != itemSnapshotFromStorage.IsDirectory)
            {
                return null;
            }

            if (itemSnapshotFromFileSystem.IsDirectory)
            {
                return new FolderMatchedSnapshots(itemSnapshotFromFileSystem, itemSnapshotFromStorage, actionLogger);
            }

            return new FileMatchedSnapshots(itemSnapshotFromFileSystem, itemSnapshotFromStorage, actionLogger);
        }

        private IEnumerable<IGrouping<string, ItemSnapshot>> GroupSnapshotsByParentContainerId(IEnumerable<ItemSnapshot> snapshots)
        {
            // Snapshots whose parent id is null, empty or whitespace form a dropped group, so they
            // never take part in the date or name passes.
            return snapshots.GroupBy(snapshot => snapshot.ParentContainerEnvelopeId).Where(group => !string.IsNullOrWhiteSpace(group.Key));
        }

        #endregion
    }
}

/*
 * Builds StorageSnapshot lists from the local sync database, covering three sources: containers,
 * tracked sync items and pending creation activities. Each one becomes an ItemSnapshot through a
 * matching ToItemSnapshot overload. There are three entry points: every item of a user, a single
 * item path, and the direct content of one folder. Each opens its own storage from the provider
 * and disposes it on return, so every query must be enumerated before that. The full and folder
 * variants merge and de-duplicate their sources in CreateStorageSnapshot, which also drops items
 * whose full path is too long.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers
{
    public class StorageSnapshotProvider : IStorageSnapshotProvider
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter;
        private readonly IPathHelper pathHelper;

        public StorageSnapshotProvider(INdSyncStorageProvider ndSyncStorageProvider, ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter, IPathHelper pathHelper)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.circuitBreakerActivitiesAdapter = circuitBreakerActivitiesAdapter;
            this.pathHelper = pathHelper;
        }

        /// <summary>
        /// The three sequences are lazy and are only queried when CreateStorageSnapshot enumerates
        /// them, which must stay inside the using block while the storage is open.
        /// </summary>
        public StorageSnapshot GetStorageSnapshot(string userId, CancellationToken token)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                IEnumerable<ItemSnapshot> ndContainersSnapshots = GetNdContainersSnapshots(ndSyncStorage, userId, token);
                IEnumerable<ItemSnapshot> trackedItemsSnapshots = GetTrackedItemsSnapshots(ndSyncStorage, userId, token);
                IEnumerable<ItemSnapshot> creationCircuitBreakerActivitiesSnapshots = GetCreationCircuitBreakerActivitiesSnapshots(ndSyncStorage, userId, token);

                return CreateStorageSnapshot(ndContainersSnapshots, trackedItemsSnapshots, creationCircuitBreakerActivitiesSnapshots, token);
            }
        }


        /// <summary>
        /// Sources are tried in order: a container at the path wins, then tracked sync items, then
        /// pending creation activities, and the first non-empty one is returned alone. Results are
        /// materialized before the storage is disposed. Unlike the other overloads, no path-length
        /// filter or cancellation applies, and if nothing matches the snapshot holds an empty list.
        /// </summary>
        public StorageSnapshot GetStorageSnapshot(string userId, string itemRelativePath)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var ndContainerSnapshot = GetNdContainerSnapshot(ndSyncStorage, itemRelativePath, userId);
                if (ndContainerSnapshot != null)
                {
                    return new StorageSnapshot(new ItemSnapshot[] { ndContainerSnapshot });
                }

                var trackedItemSnapshots = GetTrackedItemSnapshots(ndSyncStorage, itemRelativePath, userId);
                if (trackedItemSnapshots.Any())
                {
                    return new StorageSnapshot(trackedItemSnapshots);
                }

                var creationCircuitBreakerActivitiesSnapshots = GetItemCreationCircuitBreakerActivitiesSnapshots(ndSyncStorage, itemRelativePath, userId);

                return new StorageSnapshot(creationCircuitBreakerActivitiesSnapshots.ToList());
            }
        }

        /// <summary>
        /// Covers only the direct children of the folder, taken from the same three sources as the
        /// full snapshot.
        /// </summary>
        public StorageSnapshot GetFolderContentSnapshot(string userId, string folderRelativePath, CancellationToken token)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                IEnumerable<ItemSnapshot> ndContainersSnapshots = GetFolderNdContainersSnapshots(ndSyncStorage, folderRelativePath, userId, token);
                IEnumerable<ItemSnapshot> trackedItemsSnapshots = GetFolderTrackedItemsSnapshots(ndSyncStorage, folderRelativePath, userId, token);
                IEnumerable<ItemSnapshot> creationCircuitBreakerActivitiesSnapshots = GetFolderCreationCircuitBreakerActivitiesSnapshots(ndSyncStorage, folderRelativePath, userId, token);

                return CreateStorageSnapshot(ndContainersSnapshots, trackedItemsSnapshots, creationCircuitBreakerActivitiesSnapshots, token);
            }
        }

        private IEnumerable<ItemSnapshot> GetNdContainersSnapshots(INdSyncStorage ndSyncStorage, string userId, CancellationToken token)
        {
            // The user filter runs in the database; after AsEnumerable the remaining filtering and
            // mapping run in memory.
            return ndSyncStorage.NdContainers
                .Where(ndContainer => ndContainer.UserId == userId)
                .AsEnumerable()
                .WithCancellation(token)
                .Where((ndContainer) =>
                {
                    // Containers flagged as repositories with a skipped folder are left out, and
                    // their child containers get an empty parent id in ToItemSnapshot.
                    return !ndContainer.IsRepositoryWithSkippedFolder;
                })
                .Select(ToItemSnapshot);
        }

        private ItemSnapshot GetNdContainerSnapshot(INdSyncStorage ndSyncStorage, string ndContainerRelativePath, string userId)
        {
            var ndContainer = ndSyncStorage.NdContainers.GetNdContainerByLocalPath(ndContainerRelativePath, userId, includeParentContainerNavigationProperty: false, includeChildContainersNavigationProperty: false);
            if (ndContainer != null)
            {
                return ToItemSnapshot(ndContainer);
            }

            return null;
        }

        private IEnumerable<ItemSnapshot> GetFolderNdContainersSnapshots(INdSyncStorage ndSyncStorage, string folderRelativePath, string userId, CancellationToken token)
        {
            // The child containers are loaded with the query because only they are returned. An
            // unknown folder gives an empty sequence rather than null.
            var ndContainer = ndSyncStorage.NdContainers.GetNdContainerByLocalPath(folderRelativePath, userId, includeParentContainerNavigationProperty: false, includeChildContainersNavigationProperty: true);

            return ndContainer?.ChildContainers.Select(ToItemSnapshot).WithCancellation(token) ?? Enumerable.Empty<ItemSnapshot>();
        }

        private IEnumerable<ItemSnapshot> GetTrackedItemsSnapshots(INdSyncStorage ndSyncStorage, string userId, CancellationToken token)
        {
            // CircuitBreakerActivities are loaded with each item because GetItemModifiedDateUtc
            // reads them for every snapshot.
            return ndSyncStorage.SyncItems
                .Include(item => item.CircuitBreakerActivities)
                .Where(item => item.UserId == userId)
                .AsEnumerable()
                .WithCancellation(token)
                .Select(ToItemSnapshot);
        }

        private ICollection<ItemSnapshot> GetTrackedItemSnapshots(INdSyncStorage ndSyncStorage, string itemRelativePath, string userId)
        {
            var trackedItems = ndSyncStorage.SyncItems.GetTrackedItemsByPath(itemRelativePath, userId)
                .Include(item => item.CircuitBreakerActivities)
                .AsEnumerable();

            // ToList runs the query now, while the storage passed in is still open.
            return trackedItems.Select(ToItemSnapshot).ToList();
        }

        private IEnumerable<ItemSnapshot> GetFolderTrackedItemsSnapshots(INdSyncStorage ndSyncStorage, string folderRelativePath, string userId, CancellationToken token)
        {
            return ndSyncStorage.SyncItems.GetDirectChildItemsByPath(folderRelativePath, userId)
                .Include(item => item.CircuitBreakerActivities)
                .AsEnumerable()
                .WithCancellation(token)
                .Select(ToItemSnapshot);
        }

        private IEnumerable<ItemSnapshot> GetCreationCircuitBreakerActivitiesSnapshots(INdSyncStorage ndSyncStorage, string userId, CancellationToken token)
        {
            return circuitBreakerActivitiesAdapter
                .GetCircuitBreakerActivities(userId, ndSyncStorage)
                .WithCancellation(token)
                .Where(activity => activity.Type == CircuitBreakerActivityType.Create)
                .Select(ToItemSnapshot);
        }

        private IEnumerable<ItemSnapshot> GetItemCreationCircuitBreakerActivitiesSnapshots(INdSyncStorage ndSyncStorage, string itemRelativePath, string userId)
        {
            return circuitBreakerActivitiesAdapter
                .GetCircuitBreakerActivities(userId, ndSyncStorage)
                .Where(activity => activity.Type == CircuitBreakerActivityType.Create && activity.RelativePath.Equals(itemRelativePath, StringComparison.OrdinalIgnoreCase))
                .Select(ToItemSnapshot);
        }

        private IEnumerable<ItemSnapshot> GetFolderCreationCircuitBreakerActivitiesSnapshots(INdSyncStorage ndSyncStorage, string folderRelativePath, string userId, CancellationToken token)
        {
            var createCircuitBreakerActivitiesForFolder = circuitBreakerActivitiesAdapter
                .GetCircuitBreakerActivities(userId, ndSyncStorage)
                .WithCancellation(token)
                .Where(activity => activity.Type == CircuitBreakerActivityType.Create && activity.Path.Equals(folderRelativePath, StringComparison.OrdinalIgnoreCase));

            return createCircuitBreakerActivitiesForFolder.Select(ToItemSnapshot);
        }

        private StorageSnapshot CreateStorageSnapshot(IEnumerable<ItemSnapshot> ndContainersSnapshots, IEnumerable<ItemSnapshot> trackedItemsSnapshots, IEnumerable<ItemSnapshot> creationCircuitBreakerActivitiesSnapshots, CancellationToken token)
        {
            // ToDictionary throws on a duplicate or null EnvelopeId among the containers.
            var ndContainerSnapshotsDictionary = ndContainersSnapshots.ToDictionary(snapshot => snapshot.EnvelopeId);
            var allItemsSnapshots = new List<ItemSnapshot>(ndContainerSnapshotsDictionary.Values);
            // A tracked item whose EnvelopeId matches a container is dropped so that each
            // container appears once. For example, container E1 plus a sync item E1 keep only the
            // container's snapshot, while items with a null EnvelopeId are always kept.
            var trackedNotContainerItemsSnapshots = trackedItemsSnapshots
                .Where(snapshot => snapshot.EnvelopeId == null || !ndContainerSnapshotsDictionary.ContainsKey(snapshot.EnvelopeId));

            allItemsSnapshots.AddRange(trackedNotContainerItemsSnapshots);
            // Creation activities are appended without any de-duplication against the other two
            // sources.
            allItemsSnapshots.AddRange(creationCircuitBreakerActivitiesSnapshots);

            // ToList forces every lazy query to run here, and items whose full path is too long
            // are excluded.
            var filteredItemsSnapshots = allItemsSnapshots
                .WithCancellation(token)
                .Where(snapshot => !CheckIfItemWithTooLongPath(snapshot))
                .ToList();

            // A cancellation requested while the list was built surfaces as
            // OperationCanceledException instead of a snapshot.
            token.ThrowIfCancellationRequested();
            return new StorageSnapshot(filteredItemsSnapshots);
        }

        private ItemSnapshot ToItemSnapshot(NdContainer ndContainer)
        {
            // A child of a skipped-folder repository gets an empty parent id, as does a container
            // without one. For example, a parent id P under such a repository becomes an empty
            // string.
            string parentEnvelopeId = CheckIfSkippedRepositoryChild(ndContainer) ? string.Empty : ndContainer.ParentContainerEnvelopeId ?? string.Empty;

            // Containers carry no creation date and DateTime.MinValue as modification date, and
            // are always directories.
            return new ItemSnapshot(
                ndContainer.UserId,
                ndContainer.EnvelopeId,
                parentEnvelopeId,
                ndContainer.ContainerLocalPath,
                default(DateTime?),
                DateTime.MinValue,
                isDirectory: true);
        }

        private ItemSnapshot ToItemSnapshot(SyncItem syncItem)
        {
            return new ItemSnapshot(
                syncItem.UserId,
                syncItem.EnvelopeId,
                syncItem.ParentContainerEnvelopeId,
                syncItem.RelativePath,
                syncItem.CreationDateUtc,
                GetItemModifiedDateUtc(syncItem),
                syncItem.IsContainer);
        }

        private ItemSnapshot ToItemSnapshot(CircuitBreakerActivity creationCircuitBreakerActivity)
        {
            // The activity's occurrence time serves as the creation date, and the modification
            // date is DateTime.MinValue.
            var creationDateTimeUtc = creationCircuitBreakerActivity.OccurrenceDateTimeUtc;

            return new ItemSnapshot(
                creationCircuitBreakerActivity.UserId,
                creationCircuitBreakerActivity.EnvelopeId,
                creationCircuitBreakerActivity.ParentContainerId,
                creationCircuitBreakerActivity.RelativePath,
                creationDateTimeUtc,
                DateTime.MinValue,
                !creationCircuitBreakerActivity.IsFile);
        }

        private bool CheckIfSkippedRepositoryChild(NdContainer ndContainer)
        {
            // A missing ParentContainer counts as not skipped.
            return ndContainer.ParentContainer?.IsRepositoryWithSkippedFolder ?? false;
        }

        private DateTime GetItemModifiedDateUtc(SyncItem syncItem)
        {
            // Takes the first activity for which IsUpdated is true, in the collection's
            // enumeration order. If there is none, the stored LastModifiedDateUtc is used: an item
            // with no updated activity reports its LastModifiedDateUtc unchanged.
            var newestActivity = syncItem.CircuitBreakerActivities.OfType<CircuitBreakerActivity>().FirstOrDefault(activity => activity.IsUpdated());

            return newestActivity?.OccurrenceDateTimeUtc ?? syncItem.LastModifiedDateUtc;
        }

        private bool CheckIfItemWithTooLongPath(ItemSnapshot storageItemSnapshot)
        {
            // The stored relative path is resolved to a full file-system path before the length
            // check.
            string itemFullPath = pathHelper.GetFileSystemFullPath(storageItemSnapshot.RelativePath);

            // The second argument is true for files and false for directories, so the helper can
            // check the two kinds differently.
            return pathHelper.CheckIfItemPathIsTooLong(itemFullPath, !storageItemSnapshot.IsDirectory);
        }
    }
}

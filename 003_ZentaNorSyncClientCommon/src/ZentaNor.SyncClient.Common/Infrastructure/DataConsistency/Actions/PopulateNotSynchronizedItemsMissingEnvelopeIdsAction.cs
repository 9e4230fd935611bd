/*
 * Gives locally created, not yet synchronized items an envelope id when theirs is null or empty.
 * Execute loads those items for the user and walks them from the shortest relative path to the
 * longest. Each item gets a locally generated id, which is written both to the row and to an
 * "EnvId" alternate data stream on disk, and its modification time is refreshed from disk. When
 * the item is a container, its children from the same batch take the new id as their parent
 * container id. The context saves all changes once at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;

namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency.Actions
{
    public class PopulateNotSynchronizedItemsMissingEnvelopeIdsAction : IDataConsistencyAction
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IPathHelper pathHelper;
        private readonly IAlternateDataStreamManager alternateDataStreamManager;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public PopulateNotSynchronizedItemsMissingEnvelopeIdsAction(INdSyncStorageProvider ndSyncStorageProvider, IPathHelper pathHelper,
            IAlternateDataStreamManager alternateDataStreamManager, IFileInfoHelper fileInfoHelper,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.pathHelper = pathHelper;
            this.alternateDataStreamManager = alternateDataStreamManager;
            this.fileInfoHelper = fileInfoHelper;
            this.synchronizationFactory = synchronizationFactory;
        }

        public void Execute(string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var itemsWithMissingEnvelopeIds = GetItemsWithMissingEnvelopeId(userId, ndSyncStorage);

                if (!itemsWithMissingEnvelopeIds.Any())
                {
                    return;
                }

                // Ordering by path length handles each folder before the entries nested inside it.
                // For example, "A" (1 character) comes before "A\b.txt" (7 characters).
                var sortedItemsWithMissingEnvelopeIds = itemsWithMissingEnvelopeIds.OrderBy(item => item.RelativePath.Length);

                foreach (var itemWithoutEnvelopeId in sortedItemsWithMissingEnvelopeIds)
                {
                    PopulateItemEnvelopeId(itemWithoutEnvelopeId);

                    // Children are taken only from the batch loaded above, so items that are
                    // already synchronized, or that already have an envelope id, are not touched.
                    if (itemWithoutEnvelopeId.IsContainer)
                    {
                        PopulateContainerChildrenWithParentContainerId(itemWithoutEnvelopeId, itemsWithMissingEnvelopeIds);
                    }
                }

                ndSyncStorage.SaveChanges();
            }
        }

        /// <summary>
        /// Selects the user's rows that are not synchronized and have a null or empty EnvelopeId.
        /// The query runs through the synchronization factory, with store values winning on
        /// refresh.
        /// </summary>
        private ICollection<SyncItem> GetItemsWithMissingEnvelopeId(string userId, INdSyncStorage ndSyncStorage)
        {
            var function = new SynchronizationFunctionModel<List<SyncItem>>().InitModel(ndSyncStorage, typeof(SyncItem),
                () => ndSyncStorage.SyncItems
                    .Where(item => item.UserId == userId && !item.IsSynchronized && (item.EnvelopeId == null || item.EnvelopeId == string.Empty))
                    .ToList(), RefreshMode.StoreWins);

            return synchronizationFactory.CreateSynchronizationFunction(function).GetFunction();
        }

        private void PopulateItemEnvelopeId(SyncItem itemWithoutEnvelopeId)
        {
            var notSyncedItemEnvelopeId = LocalNotSyncedItemsIdProvider.GetLocalNotSyncedItemId(itemWithoutEnvelopeId);

            var absoluteItemPath = pathHelper.GetFileSystemFullPath(itemWithoutEnvelopeId.RelativePath);

            // When IsPathToFile yields no value, the item is left as it was: no id, no stream and
            // no date update.
            if (!pathHelper.IsPathToFile(absoluteItemPath).HasValue)
            {
                return;
            }

            // The last write time is read after the stream is created, so LastModifiedDateUtc
            // records the file time as it stands once the stream exists.
            itemWithoutEnvelopeId.EnvelopeId = notSyncedItemEnvelopeId;
            alternateDataStreamManager.CreateAltStream(absoluteItemPath, "EnvId", notSyncedItemEnvelopeId);
            itemWithoutEnvelopeId.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(absoluteItemPath);
        }

        private void PopulateContainerChildrenWithParentContainerId(SyncItem containerSyncItem, IEnumerable<SyncItem> allItemsWithMissingEnvelopeId)
        {
            var containerChildItems = GetContainerChildItems(containerSyncItem, allItemsWithMissingEnvelopeId);

            foreach (var containerChildItem in containerChildItems)
            {
                containerChildItem.ParentContainerEnvelopeId = containerSyncItem.EnvelopeId;
            }
        }

        /// <summary>
        /// A child is any batch item whose LocalPath equals the container's RelativePath, ignoring
        /// case. For example, for container "Docs", an item with LocalPath "docs" matches, while
        /// one with LocalPath "Docs\Sub" does not.
        /// </summary>
        private IEnumerable<SyncItem> GetContainerChildItems(SyncItem containerSyncItem, IEnumerable<SyncItem> allItemsWithMissingEnvelopeId)
        {
            return allItemsWithMissingEnvelopeId.Where(item =>
                item.LocalPath.Equals(containerSyncItem.RelativePath, StringComparison.OrdinalIgnoreCase));
        }
    }
}

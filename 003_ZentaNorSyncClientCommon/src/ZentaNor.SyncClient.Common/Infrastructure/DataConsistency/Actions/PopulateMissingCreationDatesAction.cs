/*
 * Fills in missing creation dates on a user's sync items, using a file system snapshot as the
 * source. Execute opens a storage context and loads the user's items whose CreationDateUtcTicks is
 * null through the synchronization function wrapper. It finds each item in the snapshot, copies
 * the snapshot's UTC creation time onto it, and saves everything with a single SaveChanges call
 * while the context is still open.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Threading;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers;

namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency.Actions
{
    public class PopulateMissingCreationDatesAction : IDataConsistencyAction
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IFileSystemSnapshotProvider fileSystemSnapshotProvider;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public PopulateMissingCreationDatesAction(INdSyncStorageProvider ndSyncStorageProvider, IFileSystemSnapshotProvider
            fileSystemSnapshotProvider, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.fileSystemSnapshotProvider = fileSystemSnapshotProvider;
            this.synchronizationFactory = synchronizationFactory;
        }

        public void Execute(string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var itemsWithMissingCreationDate = GetItemsWithMissingCreationDate(userId, ndSyncStorage);

                // Returning early means the file system snapshot is only taken when at least one
                // item needs a date.
                if (!itemsWithMissingCreationDate.Any())
                {
                    return;
                }

                var fileSystemSnapshot = fileSystemSnapshotProvider.GetFileSystemSnapshot(userId, CancellationToken.None);

                foreach (var itemSyncItem in itemsWithMissingCreationDate)
                {
                    var itemSnapshot = fileSystemSnapshot.GetItemSnapshot(itemSyncItem);

                    // An item with no matching snapshot entry is left untouched, so its date stays
                    // missing.
                    if (itemSnapshot != null)
                    {
                        itemSyncItem.CreationDateUtc = itemSnapshot.CreationDateTimeUtc;
                    }
                }

                ndSyncStorage.SaveChanges();
            }
        }

        private ICollection<SyncItem> GetItemsWithMissingCreationDate(string userId, INdSyncStorage ndSyncStorage)
        {
            // The query is wrapped in a lambda and handed to the synchronization factory, which
            // runs it. RefreshMode.StoreWins is the Entity Framework mode in which database values
            // overwrite in-memory entity values on refresh.
            var function = new SynchronizationFunctionModel<List<SyncItem>>().InitModel(ndSyncStorage, typeof(SyncItem),
                () => ndSyncStorage.SyncItems.Where(item => item.UserId == userId && item.CreationDateUtcTicks == null).ToList(), RefreshMode.StoreWins);

            return synchronizationFactory.CreateSynchronizationFunction(function).GetFunction();
        }
    }
}

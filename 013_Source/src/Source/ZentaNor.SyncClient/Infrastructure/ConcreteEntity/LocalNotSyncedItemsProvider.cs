/*
 * Builds the list of a user's items that are not synchronized by merging three sources. These are
 * sync records flagged as not synchronized, stored not-synced records for that user, and entries
 * under the local sync root whose path is too long. The two storage queries share one storage
 * instance that is opened and disposed inside GetNotSyncedItemsFromStorage. The file-system scan
 * returns nothing when the root folder is missing. Each source is mapped to LocalNotSyncedItem
 * through its own overload of ToLocalNotSyncedItem.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.Models;

namespace ZentaNor.SyncClient.Infrastructure.ConcreteEntity
{
    public class LocalNotSyncedItemsProvider : ILocalNotSyncedItemsProvider
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IPathHelper pathHelper;

        public LocalNotSyncedItemsProvider(INdSyncStorageProvider ndSyncStorageProvider,
            IPathHelper pathHelper)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.pathHelper = pathHelper;
        }

        public IEnumerable<LocalNotSyncedItem> GetLocalNotSyncedItems(string userId)
        {
            // Storage results come first, then file-system results. An item found by both routes
            // appears twice, because nothing removes duplicates.
            var notSyncedItemsFromStorage = GetNotSyncedItemsFromStorage(userId);
            var localItemsWithTooLongPath = GetLocalItemsWithTooLongPath().Select(ToLocalNotSyncedItem);

            // ToList runs the lazy file-system scan here, so the caller receives a finished list
            // instead of a query that would touch the disk again.
            return notSyncedItemsFromStorage
                .Concat(localItemsWithTooLongPath)
                .ToList();
        }

        private IEnumerable<LocalNotSyncedItem> GetNotSyncedItemsFromStorage(string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var trackedNotSyncedItemsFromStorage = GetTrackedNotSyncedItemsFromStorage(ndSyncStorage, userId)
                    .Select(ToLocalNotSyncedItem);

                var suppressedLongPathItemsFromStorage = GetSuppressedLongPathItems(ndSyncStorage, userId).Select(ToLocalNotSyncedItem);

                // Materializing inside the using block is required, because the lazy queries would
                // otherwise run after the storage has been disposed.
                return trackedNotSyncedItemsFromStorage
                    .Concat(suppressedLongPathItemsFromStorage)
                    .ToList();
            }
        }

        private IEnumerable<SyncItem> GetTrackedNotSyncedItemsFromStorage(INdSyncStorage ndSyncStorage, string userId)
        {
            return ndSyncStorage.SyncItems
                .Where(item => !item.IsSynchronized && item.UserId == userId)
                .ToList();
        }

        private IEnumerable<NotSyncedItem> GetSuppressedLongPathItems(INdSyncStorage ndSyncStorage, string userId)
        {
            return ndSyncStorage.NotSyncedItems
                .Where(suppressedLongPathItem => suppressedLongPathItem.UserId == userId)
                .ToList();
        }

        private IEnumerable<FileSystemItemInfo> GetLocalItemsWithTooLongPath()
        {
            // A missing root gives an empty result instead of enumerating a folder that is not
            // there.
            if (!pathHelper.DirectoryExists(pathHelper.NdSyncRootFolderPath))
                return Enumerable.Empty<FileSystemItemInfo>(); 

            return LongPathHelper
                .EnumerateFileSystemEntries(pathHelper.NdSyncRootFolderPath)
                .Where(CheckIfFileSystemItemHasTooLongPath);
        }

        private bool CheckIfFileSystemItemHasTooLongPath(FileSystemItemInfo fileSystemItemInformation)
        {
            // The full path is rebuilt from the parent folder and the name. The second argument
            // tells the length check whether the item is a file, since directories are passed as
            // false.
            var fileSystemItemPath = System.IO.Path.Combine(fileSystemItemInformation.ParentFolderFullPath, fileSystemItemInformation.Name);

            return pathHelper.CheckIfItemPathIsTooLong(fileSystemItemPath, !fileSystemItemInformation.IsDirectory);
        }

        private LocalNotSyncedItem ToLocalNotSyncedItem(SyncItem notSyncedItemInfo)
        {
            return new LocalNotSyncedItem(notSyncedItemInfo);
        }

        private LocalNotSyncedItem ToLocalNotSyncedItem(NotSyncedItem suppressedLongPathItem)
        {
            // The third argument is passed as default, so these items carry no real timestamp.
            return new LocalNotSyncedItem(suppressedLongPathItem.Name, 
                suppressedLongPathItem.Path,
                default);
        }

        private LocalNotSyncedItem ToLocalNotSyncedItem(FileSystemItemInfo fileSystemItemInfo)
        {
            // The item's path is its parent folder mapped through GetRootDocPath, not the raw
            // local path. Its time is the last write time in UTC.
            var parentFolderRootDocPath = pathHelper.GetRootDocPath(fileSystemItemInfo.ParentFolderFullPath);
            return new LocalNotSyncedItem(fileSystemItemInfo.Name, parentFolderRootDocPath, fileSystemItemInfo.LastWriteTimeUtc);
        }
    }
}

/*
 * Picks the overlay icon state for an item, looked up either by its full path in the sync root or
 * by envelope IDs, and drops cached folder listings when an icon is refreshed. A path lookup loads
 * the direct children of the parent container from storage and caches them under the container's
 * relative path for a short lifetime. It then finds the item among them by local name. A
 * concurrent set keeps two threads from loading the same container at the same time. An envelope
 * lookup queries storage directly on every call. Both lookups need a logged-in user, and any
 * exception is logged and reported as no icon.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ConcurrentCollections;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class OverlayIconManager : IOverlayIconManager
    {
        /// <summary>
        /// Lifetime given to cacheManager.Set for each cached container listing, in whatever unit
        /// ICacheManager uses.
        /// </summary>
        private const int ContainerContentCacheLifetime = 2;

        private readonly IPathHelper pathHelper;
        private readonly ICacheManager cacheManager;
        private readonly IUserAdapter userAdapter;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly ISynchronizationHelper synchronizationHelper;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Relative paths of containers being loaded from storage right now. A path being in the
        /// set works as a per-container lock in GetContainerContent.
        /// </summary>
        private readonly ConcurrentHashSet<string> activeContainerContentOperations;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public OverlayIconManager(INdSyncStorageProvider ndSyncStorageProvider, IPathHelper pathHelper, ICacheManager cacheManager, IUserAdapter userAdapter, IEnvironmentHelper environmentHelper, ISynchronizationHelper synchronizationHelper,
            IExceptionLogger exceptionLogger, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.pathHelper = pathHelper;
            this.cacheManager = cacheManager;
            this.userAdapter = userAdapter;
            this.environmentHelper = environmentHelper;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.synchronizationHelper = synchronizationHelper;
            this.exceptionLogger = exceptionLogger;
            activeContainerContentOperations = new ConcurrentHashSet<string>();
            this.synchronizationFactory = synchronizationFactory;
        }

        /// <summary>
        /// Paths outside the sync root return None without touching the user adapter, the cache or
        /// storage.
        /// </summary>
        public OverlayIconType GetOverlayIconType(string itemFullPath)
        {
            if (!CheckIfOverlayIconShouldBeShown(itemFullPath))
            {
                return OverlayIconType.None;
            }

            return GetOverlayIconTypeImplementation(userId => GetTargetSyncItem(itemFullPath, userId));
        }

        /// <summary>
        /// Skips the root check and the cache, so every call opens a storage context.
        /// </summary>
        public OverlayIconType GetOverlayIconType(string itemEnvelopeId, string parentContainerEnvelopeId)
        {
            return GetOverlayIconTypeImplementation(userId => GetTargetSyncItem(itemEnvelopeId, parentContainerEnvelopeId, userId));
        }

        /// <summary>
        /// The parent's cached listing is removed before the refresh, so any lookup that follows
        /// reloads the children from storage instead of reading stale entries for up to the cache
        /// lifetime.
        /// </summary>
        public void UpdateOverlayIcon(string itemFullPath)
        {
            var parentContainerRelativePath = GetParentContainerRelativePath(itemFullPath);
            RemoveCachedContainerContent(parentContainerRelativePath);

            environmentHelper.RefreshOverlayIcon(itemFullPath);
        }

        /// <summary>
        /// Shared by both overloads: check the login, run the lookup, then map the item. Exceptions
        /// are logged and turned into None, so an icon query never throws to its caller.
        /// </summary>
        private OverlayIconType GetOverlayIconTypeImplementation(Func<string, SyncItem> getTargetSyncItemFunc)
        {
            try
            {
                if (!CheckIfUserIsLoggedIn(out var userId))
                {
                    return OverlayIconType.None;
                }

                var syncItem = getTargetSyncItemFunc(userId);
                return GetOverlayIconType(syncItem);
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e, true, false);
                return OverlayIconType.None;
            }
        }

        /// <summary>
        /// The parent of the root-relative path. This value is both the cache key and the container
        /// path queried in storage.
        /// </summary>
        private string GetParentContainerRelativePath(string itemFullPath)
        {
            var itemRelativePath = pathHelper.GetRootDocPath(itemFullPath);
            return Path.GetDirectoryName(itemRelativePath);
        }

        /// <summary>
        /// The separator is appended so the root folder itself gets no icon, and a sibling such as
        /// C:\SyncOld\x does not match a root of C:\Sync. The comparison is case-sensitive.
        /// </summary>
        private bool CheckIfOverlayIconShouldBeShown(string itemFullPath)
        {
            return itemFullPath.StartsWith(pathHelper.NdSyncRootFolderPath + Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// userId is assigned even when HasResult is false; callers use it only when this returns
        /// true.
        /// </summary>
        private bool CheckIfUserIsLoggedIn(out string userId)
        {
            var currentUserIdResult = userAdapter.GetCurrentUserId();
            userId = currentUserIdResult.Result;
            return currentUserIdResult.HasResult;
        }

        /// <summary>
        /// Narrows the items with this envelope ID to the one under the given parent container.
        /// Returns null when none match, which maps to None.
        /// </summary>
        private SyncItem GetTargetSyncItem(string itemEnvelopeId, string parentContainerEnvelopeId, string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return ndSyncStorage.SyncItems
                    .GetSynchronizedItemsByEnvelopeId(itemEnvelopeId, userId)
                    .Where(syncItem => syncItem.ParentContainerEnvelopeId == parentContainerEnvelopeId)
                    .FirstOrDefault();
            }
        }

        private SyncItem GetTargetSyncItem(string itemFullPath, string userId)
        {
            var parentContainerSyncItems = GetParentContainerContent(itemFullPath, userId);
            return GetTargetSyncItem(itemFullPath, parentContainerSyncItems);
        }

        private IEnumerable<SyncItem> GetParentContainerContent(string itemFullPath, string userId)
        {
            var parentContainerRelativePath = GetParentContainerRelativePath(itemFullPath);

            return TryGetCachedContainerContent(parentContainerRelativePath, out var containerContent)
                ? containerContent
                : GetContainerContent(parentContainerRelativePath, userId);
        }

        /// <summary>
        /// Add fails while another thread is loading the same path. In that case this thread keeps
        /// polling the cache until that thread's result appears, or until the path is released and
        /// Add succeeds here.
        /// </summary>
        private IEnumerable<SyncItem> GetContainerContent(string containerRelativePath, string userId)
        {
            while (!activeContainerContentOperations.Add(containerRelativePath))
            {
                if (TryGetCachedContainerContent(containerRelativePath, out var cachedContainerContent))
                {
                    return cachedContainerContent;
                }
            }

            try
            {
                // Checked again after the path is claimed, because the thread that held it may
                // have cached the listing just before releasing it.
                if (!TryGetCachedContainerContent(containerRelativePath, out var containerContent))
                {
                    containerContent = GetContainerContentFromStorage(containerRelativePath, userId);
                    SaveContainerContentToCache(containerRelativePath, containerContent);
                }

                // A null result becomes an empty sequence, so the name match returns null instead
                // of throwing.
                return containerContent ?? Enumerable.Empty<SyncItem>();
            }
            finally
            {
                // Releases the path even when the storage read throws, so threads polling the
                // cache can claim it.
                activeContainerContentOperations.TryRemove(containerRelativePath);
            }
        }

        /// <summary>
        /// A cache entry that is missing, or that is not an IEnumerable&lt;SyncItem&gt;, counts as
        /// a miss because of the as cast.
        /// </summary>
        private bool TryGetCachedContainerContent(string containerRelativePath, out IEnumerable<SyncItem> containerContent)
        {
            containerContent = GetCachedContainerContent(containerRelativePath);
            return containerContent != null;
        }

        private IEnumerable<SyncItem> GetCachedContainerContent(string containerRelativePath)
        {
            return cacheManager.Get(containerRelativePath) as IEnumerable<SyncItem>;
        }

        private void SaveContainerContentToCache(string containerRelativePath, IEnumerable<SyncItem> containerContent)
        {
            cacheManager.Set(containerRelativePath, containerContent, ContainerContentCacheLifetime);
        }

        private void RemoveCachedContainerContent(string containerRelativePath)
        {
            cacheManager.Remove(containerRelativePath);
        }

        /// <summary>
        /// Matches on file name only, ordinal and case-insensitive. The first match wins.
        /// </summary>
        private SyncItem GetTargetSyncItem(string itemFullPath, IEnumerable<SyncItem> parentContainerSyncItems)
        {
            var itemName = Path.GetFileName(itemFullPath);
            return parentContainerSyncItems.FirstOrDefault(syncItem => syncItem.LocalName.Equals(itemName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The query lambda captures ndSyncStorage and materialises the rows with ToList inside the
        /// using block, before the context is disposed. StoreWins is given as the refresh mode for
        /// the synchronization function.
        /// </summary>
        private IEnumerable<SyncItem> GetContainerContentFromStorage(string containerRelativePath, string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var model = new SynchronizationFunctionModel<List<SyncItem>>().InitModel(
                    ndSyncStorage,
                    typeof(SyncItem),
                    () => ndSyncStorage.SyncItems.GetDirectChildItemsByPath(containerRelativePath, userId).AsNoTracking().ToList(),
                    RefreshMode.StoreWins);

                var getItemsFunction = synchronizationFactory.CreateSynchronizationFunction(model);
                return getItemsFunction.GetFunction();
            }
        }

        /// <summary>
        /// Checked in order: a missing or unlinked item gives None, an unsynchronized one
        /// NotSynced, a synced container over its limit ContainerSyncedLimit, and anything else
        /// Synced.
        /// </summary>
        private OverlayIconType GetOverlayIconType(SyncItem syncItem)
        {
            if (syncItem == null || !syncItem.IsLinked)
            {
                return OverlayIconType.None;
            }

            if (!syncItem.IsSynchronized)
            {
                return OverlayIconType.NotSynced;
            }

            if (syncItem.IsContainer && CheckIfSyncedContainerReachedLimit(syncItem))
            {
                return OverlayIconType.ContainerSyncedLimit;
            }

            return OverlayIconType.Synced;
        }

        /// <summary>
        /// Opens its own storage context and is reached only for linked, synchronized containers.
        /// </summary>
        private bool CheckIfSyncedContainerReachedLimit(SyncItem containerSyncItem)
        {
            using (var context = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return synchronizationHelper.DoesContainerSyncedDocumentsCountExceedLimitation(containerSyncItem, context);
            }
        }
    }
}

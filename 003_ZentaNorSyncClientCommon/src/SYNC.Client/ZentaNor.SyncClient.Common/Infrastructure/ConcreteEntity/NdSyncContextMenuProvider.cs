/*
 * Builds the shell context-menu entries for items in the synchronized root folder, either from
 * file-system paths the user selected or from an envelope id and its parent container id. Paths
 * are turned into root-relative paths and matched against this user's synchronized, linked store
 * rows in the first path's parent folder. The matches then go to either the multi-selection menu
 * or the single document or container menu. Before a single-item menu is built, the
 * synchronization manager's flags are copied into fields, and every enabled state reads those
 * fields. Store reads use no-tracking queries, and the storage is disposed with the provider.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Properties;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncContextMenuProvider : INdSyncContextMenuProvider, IDisposable
    {
        /// <summary>
        /// Container types for which ShouldShowContainerMultiselectionContextMenu returns true; any
        /// other type found in the store makes it return false.
        /// </summary>
        private static readonly IEnumerable<NdSyncContainerType> containerStorageItemTypesForMultiselectionContextMenu = new List<NdSyncContainerType>
        {
            NdSyncContainerType.CabinetFolder,
            NdSyncContainerType.Folder,
        };
        private readonly IUserAdapter userAdapter;
        private readonly IPathHelper pathHelper;
        private readonly INdSyncStorage ndSyncStorage;
        private readonly ISynchronizationManager synchronizationManager;
        private readonly IPushSynchronizer pushSynchronizer;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        /// <summary>
        /// Snapshot of the synchronization manager's state. Only UpdateApplicationStateProperties
        /// writes these, and the enabled-state expressions read them; each stays false until the
        /// first refresh.
        /// </summary>
        private bool isInternetConnectionAvailable;
        private bool isSynchronizationOnPause;
        private bool isPullSyncRunning;
        private bool isCircuitBreakerTriggered;
        private bool isTrackingLocalChanges;

        public NdSyncContextMenuProvider(IUserAdapter userAdapter, IPathHelper pathHelper, INdSyncStorage ndSyncStorage, ISynchronizationManager synchronizationManager, IPushSynchronizer pushSynchronizer, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.userAdapter = userAdapter;
            this.pathHelper = pathHelper;
            this.ndSyncStorage = ndSyncStorage;
            this.synchronizationManager = synchronizationManager;
            this.pushSynchronizer = pushSynchronizer;
            this.synchronizationFactory = synchronizationFactory;
        }

        /// <summary>
        /// Returns an empty array when any path lies outside the root folder, and a single enabled
        /// Login item when no user can be resolved. It also returns an empty array when any
        /// selected path has no matching synchronized item. Otherwise one match gives the
        /// single-item menu and several give the multi-selection menu.
        /// </summary>
        public NdSyncContextMenuItem[] GetContextMenuItems(string[] selectedItemsPaths)
        {
            if (AreSelectedItemsInsideNdSyncFolder(selectedItemsPaths) == false)
            {
                return Array.Empty<NdSyncContextMenuItem>();
            }

            if (IsSomeUserLoggedIn(out var currentUserId) == false)
            {
                return new[] { new NdSyncContextMenuItem(Resources.LoginContextMenuItemCaption, NdSyncContextMenuActionType.Login, true, Array.Empty<SyncItem>()) };
            }

            // Relative paths keep the selection order, so the lookup below can be compared
            // one-to-one with the selection.
            var selectedItemsRelativePaths = selectedItemsPaths.Select(pathHelper.GetRootDocPath).ToList();
            var selectedItemsSyncItems = GetSelectedItemsSyncItems(selectedItemsRelativePaths, currentUserId);

            // A count mismatch means at least one selected path is not a synchronized, linked item
            // of this user in the first item's parent folder, for example a selection spanning two
            // folders. No partial menu is offered in that case.
            if (selectedItemsSyncItems.Count() != selectedItemsRelativePaths.Count)
            {
                return new NdSyncContextMenuItem[0];
            }

            // Counts already equal the number of paths here, so anything other than one means
            // several items were selected.
            if (selectedItemsSyncItems.Count() != 1)
            {
                return GetMultiselectionContextMenu(selectedItemsSyncItems);
            }

            return GetSynchronizedItemContextMenu(selectedItemsSyncItems.First());
        }

        private bool AreSelectedItemsInsideNdSyncFolder(string[] selectedItemsPaths)
        {
            // A null array yields false; every full path must start with the root folder path
            // under the default case-sensitive string comparison.
            return selectedItemsPaths != null && selectedItemsPaths.All(fullPath => fullPath.StartsWith(pathHelper.NdSyncRootFolderPath));
        }

        /// <summary>
        /// Reports a logged-in user only when the adapter returns a result. An exception from the
        /// adapter counts as no user, which makes the caller show the Login item.
        /// </summary>
        private bool IsSomeUserLoggedIn(out string currentUserId)
        {
            // An out value must be assigned on every path, so the failure paths leave it empty.
            currentUserId = string.Empty;

            try
            {
                var currentUserIdResult = userAdapter.GetCurrentUserId();

                if (!currentUserIdResult.HasResult)
                {
                    return false;
                }

                currentUserId = currentUserIdResult.Result;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the synchronized rows of the first path's parent folder through a function built
        /// by the factory. For each relative path, in order, it then picks the first row with an
        /// equal RelativePath. Paths without a row are dropped, so the result can be shorter than
        /// the input, and duplicate paths give duplicate rows.
        /// </summary>
        private IEnumerable<SyncItem> GetSelectedItemsSyncItems(IEnumerable<string> selectedItemsRelativePaths, string userId)
        {
            // Only the first path decides which folder is searched. With "A\b.txt" and "A\c.txt"
            // the folder is "A" and both can be found, while "B\d.txt" in the same selection
            // cannot.
            var parentContainerRelativePath = System.IO.Path.GetDirectoryName(selectedItemsRelativePaths.First());

            // The model hands the local GetSync query to the factory together with
            // RefreshMode.StoreWins; the factory decides how the returned function runs it.
            var synchronizationFunctionModel = new SynchronizationFunctionModel<List<SyncItem>>()
                .InitModel(
                    ndSyncStorage,
                    typeof(SyncItem),
                    GetSync,
                    RefreshMode.StoreWins);

            var parentContainerSyncItems = synchronizationFactory.CreateSynchronizationFunction(synchronizationFunctionModel)
                                                                   .GetFunction();

            return selectedItemsRelativePaths.Select(relativePath => parentContainerSyncItems.FirstOrDefault(syncItem => syncItem.RelativePath == relativePath)).Where(syncItem => syncItem != null).ToList();

            // Captures userId and the folder path, includes each row's circuit-breaker activities,
            // and reads without change tracking.
            List<SyncItem> GetSync()
            {
                return ndSyncStorage.SyncItems
                                         .Where(i => i.UserId == userId &&
                                                     i.IsSynchronized &&
                                                     i.IsLinked &&
                                                     i.LocalPath == parentContainerRelativePath)
                                         .Include(k => k.CircuitBreakerActivities)
                                         .AsNoTracking()
                                         .ToList();
            }
        }

        /// <summary>
        /// Looks up synchronized items by envelope id and user and keeps the first one whose parent
        /// container envelope id matches. No login or root-path check runs here, and a miss gives
        /// an empty array.
        /// </summary>
        public NdSyncContextMenuItem[] GetContextMenuItems(string envelopeId, string parentContainerId, string userId)
        {
            var foundSyncItem = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(envelopeId, userId).AsNoTracking()
                     .FirstOrDefault(syncItem => syncItem.ParentContainerEnvelopeId == parentContainerId);

            return foundSyncItem != null ? GetSynchronizedItemContextMenu(foundSyncItem) : new NdSyncContextMenuItem[0];
        }

        private NdSyncContextMenuItem[] GetSynchronizedItemContextMenu(SyncItem syncItem)
        {
            // Must run before either builder, because every enabled state reads the fields it
            // sets.
            UpdateApplicationStateProperties();

            return syncItem.IsContainer == false
                ? GetSynchronizedDocumentContextMenu(syncItem)
                : GetSynchronizedContainerContextMenu(syncItem);
        }

        private void UpdateApplicationStateProperties()
        {
            isInternetConnectionAvailable = !synchronizationManager.IsInternetConnectionAbsent;
            isSynchronizationOnPause = synchronizationManager.IsSyncPaused;
            isPullSyncRunning = synchronizationManager.IsPullSyncInProgress;
            isCircuitBreakerTriggered = synchronizationManager.IsCircuitBreakerTriggered;
            isTrackingLocalChanges = synchronizationManager.IsTrackingLocalChanges;
        }

        /// <summary>
        /// Returns an empty array when the store has no container row for this envelope and user.
        /// </summary>
        private NdSyncContextMenuItem[] GetSynchronizedContainerContextMenu(SyncItem containerSyncItem)
        {
            var syncedNdContainer = GetSyncedNdContainer(containerSyncItem);

            if (syncedNdContainer == null)
            {
                return new NdSyncContextMenuItem[0];
            }

            var showContainerOnTheWebMenuItem = new NdSyncContextMenuItem(Resources.ShowContainerOnTheWebMenuItemCaption, NdSyncContextMenuActionType.ShowContainerOnWeb, isInternetConnectionAvailable, containerSyncItem);
            var getLinkMenuItem = new NdSyncContextMenuItem(Resources.GetLinkMenuItemCaption, NdSyncContextMenuActionType.GetItemLink, true, containerSyncItem);
            // Sync Now is enabled only when online, not paused, with no pull sync running, no
            // circuit breaker triggered and no local-change tracking. While a pull sync runs, the
            // caption switches to the in-progress text and the item stays disabled.
            var syncNowMenuItem = new NdSyncContextMenuItem(isPullSyncRunning ? Resources.SyncInProgressMenuItemCaption : Resources.SyncNowMenuItemCaption, NdSyncContextMenuActionType.SyncItemNow, isInternetConnectionAvailable && !isSynchronizationOnPause && !isPullSyncRunning && !isCircuitBreakerTriggered && !isTrackingLocalChanges, containerSyncItem);
            var menuItems = new List<NdSyncContextMenuItem>() { showContainerOnTheWebMenuItem, getLinkMenuItem, syncNowMenuItem };

            // Only containers of type Folder get rename and delete, appended in that order after
            // the three common items.
            if (syncedNdContainer.ContainerType == NdSyncContainerType.Folder)
            {
                var deleteMenuItem = new NdSyncContextMenuItem(Resources.DeleteMenuItemCaption, NdSyncContextMenuActionType.Delete, !isCircuitBreakerTriggered, containerSyncItem);
                var ndSyncLongNameRenameMenuItem = GetNdSyncLongNameRenameContextMenuItem(containerSyncItem);
                menuItems.Add(ndSyncLongNameRenameMenuItem);
                menuItems.Add(deleteMenuItem);
            }

            return menuItems.ToArray();
        }

        /// <summary>
        /// Matches on both envelope id and user. A null result empties the container menu and is
        /// skipped by the multi-selection type check.
        /// </summary>
        private NdContainer GetSyncedNdContainer(SyncItem containerSyncItem)
        {
            return ndSyncStorage.NdContainers.AsNoTracking().FirstOrDefault(ndContainer => ndContainer.EnvelopeId == containerSyncItem.EnvelopeId &&
                                                                                           ndContainer.UserId == containerSyncItem.UserId);
        }

        /// <summary>
        /// Always returns eight items in a fixed order. The document action is check-in or
        /// check-out, depending on whether this user has the document checked out.
        /// </summary>
        private NdSyncContextMenuItem[] GetSynchronizedDocumentContextMenu(SyncItem documentSyncItem)
        {
            var showContainerOnTheWebMenuItem = new NdSyncContextMenuItem(Resources.ShowDocumentInFolderOnTheWebMenuItemCaption, NdSyncContextMenuActionType.ShowContainerOnWeb, isInternetConnectionAvailable, documentSyncItem);
            var getLinkMenuItem = new NdSyncContextMenuItem(Resources.GetLinkMenuItemCaption, NdSyncContextMenuActionType.GetItemLink, true, documentSyncItem);
            var showDocumentUsingInlineViewerOnTheWebMenuItem = new NdSyncContextMenuItem(Resources.ShowDocumentUsingInlineViewerOnTheWebMenuItemCaption, NdSyncContextMenuActionType.ShowDocumentUsingInlineViewerOnWeb, isInternetConnectionAvailable, documentSyncItem);
            var syncNowMenuItem = new NdSyncContextMenuItem(isPullSyncRunning ? Resources.SyncInProgressMenuItemCaption : Resources.SyncNowMenuItemCaption, NdSyncContextMenuActionType.SyncItemNow, isInternetConnectionAvailable && !isSynchronizationOnPause && !isPullSyncRunning && !isCircuitBreakerTriggered && !isTrackingLocalChanges, documentSyncItem);

            // A document counts as checked out when a checked-out row has the same user and an Id
            // equal to the item's envelope id.
            var isDocumentCheckedOut = ndSyncStorage.CheckedOutDocuments
                                                  .Any(checkedOutDocument => 
                                                      checkedOutDocument.UserId == documentSyncItem.UserId &&
                                                      checkedOutDocument.Id == documentSyncItem.EnvelopeId);

            // Check-in needs only a connection, while check-out also requires that synchronization
            // is not paused and the circuit breaker is not triggered.
            var documentActionMenuItem =
                   isDocumentCheckedOut
                   ? new NdSyncContextMenuItem(
                       Resources.CheckInMenuItemCaption,
                       NdSyncContextMenuActionType.CheckInDocument,
                       isInternetConnectionAvailable,
                       documentSyncItem)
                   : new NdSyncContextMenuItem(
                        Resources.CheckOutMenuItemCaption,
                        NdSyncContextMenuActionType.CheckOutDocument,
                       isInternetConnectionAvailable && !isSynchronizationOnPause && !isCircuitBreakerTriggered,
                       documentSyncItem);

            var createNewVersionMenuItem = new NdSyncContextMenuItem(
                Resources.CreateNewVersionMenuItemCaption,
                NdSyncContextMenuActionType.CreateNewVersion,
                GetCreateNewVersionMenuItemEnabledState(documentSyncItem),
                documentSyncItem);

            // Delete depends only on the circuit breaker, not on the connection or pause state.
            var deleteMenuItem = new NdSyncContextMenuItem(Resources.DeleteMenuItemCaption, NdSyncContextMenuActionType.Delete, !isCircuitBreakerTriggered, documentSyncItem);
            var ndSyncLongNameRenameMenuItem = GetNdSyncLongNameRenameContextMenuItem(documentSyncItem);

            return new List<NdSyncContextMenuItem>()
            {
                showContainerOnTheWebMenuItem, getLinkMenuItem, showDocumentUsingInlineViewerOnTheWebMenuItem, syncNowMenuItem, documentActionMenuItem, createNewVersionMenuItem, ndSyncLongNameRenameMenuItem, deleteMenuItem
            }.ToArray();
        }

        /// <summary>
        /// Shared by the document and folder menus; the caption follows IsContainer. Enabling
        /// matches Sync Now, except that a running pull sync does not disable rename.
        /// </summary>
        private NdSyncContextMenuItem GetNdSyncLongNameRenameContextMenuItem(SyncItem documentSyncItem)
        {
            var renameMenuCaption = documentSyncItem.IsContainer
                ? Resources.LongNameRenameFolderMenuItemCaption
                : Resources.LongNameRenameDocumentMenuItemCaption;
            var ndSyncLongNameRenameMenuItem = new NdSyncContextMenuItem(renameMenuCaption, NdSyncContextMenuActionType.LongNameRename, isInternetConnectionAvailable && !isSynchronizationOnPause && !isCircuitBreakerTriggered && !isTrackingLocalChanges, documentSyncItem);
            return ndSyncLongNameRenameMenuItem;
        }

        /// <summary>
        /// Get Link is always offered for the whole selection. Delete is added only when no
        /// container is selected, and then every selected item is in its list.
        /// </summary>
        private NdSyncContextMenuItem[] GetMultiselectionContextMenu(IEnumerable<SyncItem> selectedSyncItems)
        {
            var menuItems = new List<NdSyncContextMenuItem>();
            var itemsForDeleting = new List<SyncItem>();

            // A single enabled item carries all selected sync items, so one action covers the
            // whole selection.
            var getLinkMenuItem = new NdSyncContextMenuItem(Resources.GetLinkMenuItemCaption, NdSyncContextMenuActionType.GetItemLink, true, selectedSyncItems.ToArray());           
            
            menuItems.Add(getLinkMenuItem);

            if (!selectedSyncItems.Any(k => k.IsContainer))
            {
                foreach (var syncItem in selectedSyncItems)
                {
                    if (syncItem.IsContainer)
                    {
                        if (ShouldShowContainerMultiselectionContextMenu(new List<SyncItem> { syncItem }))
                        {
                             itemsForDeleting.Add(syncItem);
                        }
                    }
                    else
                    {
                        itemsForDeleting.Add(syncItem);
                    }
                }
            }

            // With any container in the selection, this list stays empty and the menu holds only
            // Get Link.
            if (itemsForDeleting.Any())
            {
                var deleteMenuItem = new NdSyncContextMenuItem(Resources.DeleteMenuItemCaption, NdSyncContextMenuActionType.Delete, !isCircuitBreakerTriggered, itemsForDeleting.ToArray());
                menuItems.Add(deleteMenuItem);
            }

            return menuItems.ToArray();            
        }

        /// <summary>
        /// Maps each item to its container row, ignores items without a row, and requires every
        /// remaining type to be in the allowed set; when no row is found at all, the result is
        /// true.
        /// </summary>
        private bool ShouldShowContainerMultiselectionContextMenu(IEnumerable<SyncItem> containerSyncItems)
        {
            return containerSyncItems.Select(GetSyncedNdContainer)
                                     .Where(syncedNdContainer => syncedNdContainer != null)
                                     .All(syncedNdContainer => containerStorageItemTypesForMultiselectionContextMenu.Contains(syncedNdContainer.ContainerType));
        }

        /// <summary>
        /// Returns false when offline, paused or with the circuit breaker triggered. Otherwise it
        /// loads every synchronized row with the document's envelope id and user, and any row with
        /// an unofficial version number or in the push queue disables the item.
        /// </summary>
        private bool GetCreateNewVersionMenuItemEnabledState(SyncItem documentSyncItem)
        {
            if (!isInternetConnectionAvailable || isSynchronizationOnPause || isCircuitBreakerTriggered)
            {
                return false;
            }

            var synchronizationFunctionModel = new SynchronizationFunctionModel<List<SyncItem>>()
                        .InitModel(
                            ndSyncStorage,
                            typeof(SyncItem),
                            GetSync,
                            RefreshMode.StoreWins);

            var syncItemsByEnvelopeId = synchronizationFactory.CreateSynchronizationFunction(synchronizationFunctionModel)
                                                                            .GetFunction();


            if (syncItemsByEnvelopeId.Any(syncItem => syncItem.UnofficialVersionNumber != null))
            {
                return false;
            }

            // For example, with two rows sharing the envelope id, neither holding an unofficial
            // version but one still queued for push, the result is false.
            return !syncItemsByEnvelopeId.Any(syncItem => pushSynchronizer.IsInPushQueue(syncItem));

            // Uses the same envelope-and-user query as the envelope-based lookup, without the
            // parent container filter, so rows under every parent are checked.
            List<SyncItem> GetSync()
            {
                return ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(documentSyncItem.EnvelopeId, documentSyncItem.UserId).AsNoTracking()
                          .ToList();
            }
        }

        /// <summary>
        /// Disposes the storage passed to the constructor, so that instance must not be used by
        /// other code once this provider is disposed.
        /// </summary>
        public void Dispose()
        {
            ndSyncStorage.Dispose();
        }
    }
}

/*
 * Removes locally synchronized documents and container folders: it deletes files and folders on
 * disk, removes their tracking rows from the sync storage, and notifies the circuit-breaker and
 * recently-synced-document services. The path-based entry points look up a container or document
 * for a user and pass it to the object-based deletes. Container deletion handles child containers
 * deepest first, and within each folder it deletes the synchronized documents before trying to
 * remove the folder. Sync-item removals and their SaveChanges run as synchronization actions from
 * the injected factory, while container records are removed from their set directly. A folder that
 * still holds content after its documents are gone stays on disk, and its container record is
 * kept.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reactive.Disposables;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class SyncItemRemover : ISyncItemRemover
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly ISyncItemRestorer syncItemRestorer;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IDirectoryAccessManager directoryAccessManager;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly ICircuitBreakerManager circuitBreakerManager;
        private readonly IContainersToSynchronizeManager containersToSynchronizeManager;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        public SyncItemRemover(IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            ISyncItemRestorer syncItemRestorer,
            IEnvironmentHelper environmentHelper,
            IDirectoryAccessManager directoryAccessManager,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            ICircuitBreakerManager circuitBreakerManager,
            IContainersToSynchronizeManager containersToSynchronizeManager,
            IExceptionLogger exceptionLogger,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.syncItemRestorer = syncItemRestorer;
            this.environmentHelper = environmentHelper;
            this.directoryAccessManager = directoryAccessManager;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.circuitBreakerManager = circuitBreakerManager;
            this.containersToSynchronizeManager = containersToSynchronizeManager;
            this.exceptionLogger = exceptionLogger;
            this.synchronizationFactory = synchronizationFactory;
        }

        /// <summary>
        /// Deletes only the container found for this path and user, not its child containers. If no
        /// container matches, nothing happens.
        /// </summary>
        public void DeleteNdContainerFolderByRelativePath(string relativePath, INdSyncStorage ndSyncStorage, string userId, bool isContainerDeletedOnWeb)
        {
            var ndContainer = ndSyncStorage.NdContainers.GetNdContainerByLocalPath(relativePath, userId);

            if (ndContainer == null)
            {
                return;
            }

            DeleteNdContainerFolder(ndContainer, ndSyncStorage, isContainerDeletedOnWeb);
        }

        /// <summary>
        /// Like the method above, but also deletes every child container, using the deepest-first
        /// ordering below.
        /// </summary>
        public void DeleteNdContainerFolderWithChildByRelativePath(string relativePath, INdSyncStorage ndSyncStorage, string userId, bool isContainerDeletedOnWeb)
        {
            var ndContainer = ndSyncStorage.NdContainers.GetNdContainerByLocalPath(relativePath, userId);

            if (ndContainer == null)
            {
                return;
            }

            DeleteNdContainerWithChildContainers(ndContainer, ndSyncStorage, isContainerDeletedOnWeb);
        }

        public void DeleteSynchronizedDocumentByRelativePath(string relativePath, INdSyncStorage ndSyncStorage, string userId, bool isDocumentDeletedOnWeb)
        {
            // Only the first tracked item for the path is deleted. If nothing is tracked there,
            // nothing happens.
            var documentSyncItem = ndSyncStorage.SyncItems.GetTrackedItemsByPath(relativePath, userId).FirstOrDefault();
            if (documentSyncItem == null)
            {
                return;
            }

            DeleteSynchronizedDocument(documentSyncItem, ndSyncStorage, isDocumentDeletedOnWeb);
        }

        /// <summary>
        /// Order matters here: shortcuts are repointed while the document's row and file still
        /// exist, then the file is deleted, then the row, and only then are the services notified.
        /// The item's ModificationSource and LastUpdatedDateUtc are stamped after SaveChanges has
        /// already run, so this method does not save them; they only reach the circuit-breaker
        /// manager and the adapter.
        /// </summary>
        public void DeleteSynchronizedDocument(
            SyncItem documentSyncItem, 
            INdSyncStorage ndSyncStorage,
            bool isDocumentDeletedOnWeb)
        {
            // The query returns every synchronized item sharing the document's envelope, including
            // shortcuts and the document itself. Include loads their circuit-breaker activities in
            // the same query, so the check further down reads them from this list.
            var getDocumentSyncItemsAtEnvelopeModel = new SynchronizationFunctionModel<List<SyncItem>>()
                .InitModel(ndSyncStorage, typeof(SyncItem), () => ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(
                        documentSyncItem.EnvelopeId, documentSyncItem.UserId)
                    .Include(i => i.CircuitBreakerActivities)
                    .ToList());

            var documentSyncItemsAtEnvelope =
                synchronizationFactory
                    .CreateSynchronizationFunction(getDocumentSyncItemsAtEnvelopeModel).GetFunction();

            // Only deleting a real document requires repointing its shortcuts. Deleting a shortcut
            // leaves the other items untouched.
            if (!documentSyncItem.IsShortcut)
            {
                var hasShortcutToDocument = documentSyncItemsAtEnvelope.Any(i => i.IsShortcut);

                if (hasShortcutToDocument)
                {
                    ManageDeletedDocumentShortcuts(documentSyncItemsAtEnvelope, documentSyncItem, ndSyncStorage);
                }
            }

            // File deletion failures are logged and swallowed, so the row is still removed even if
            // the file stays on disk.
            DeleteSyncedDocumentFile(documentSyncItem);

            var removeSyncItemModel = new SynchronizationActionModel().InitModel(
                ndSyncStorage, typeof(SyncItem), () =>
                {
                    ndSyncStorage.SyncItems.Remove(documentSyncItem);
                    ndSyncStorage.SaveChanges();
                });

            synchronizationFactory.CreateSynchronizationAction(removeSyncItemModel).RunAction();

            documentSyncItem.ModificationSource = ModificationSourceEntity.PullSync;
            documentSyncItem.LastUpdatedDateUtc = DateTime.UtcNow;

            // The list contains the deleted item as well as its shortcuts, so an activity on any
            // of them triggers the removal processing.
            var isCircuitBreakerSetForSyncedDocument =
                documentSyncItemsAtEnvelope.Any(document => document.CircuitBreakerActivities.Any());

            if (isCircuitBreakerSetForSyncedDocument)
            {
                circuitBreakerManager.ProcessSyncedDocumentRemoval(documentSyncItem, isDocumentDeletedOnWeb);
            }

            // A deletion made on the web is reported as DeleteDocument; a local removal is
            // reported as UnsyncDocument.
            if (isDocumentDeletedOnWeb)
            {
                recentlySyncedDocumentsAdapter.DeleteDocument(documentSyncItem);
                return;
            }

            recentlySyncedDocumentsAdapter.UnsyncDocument(documentSyncItem);
        }

        /// <summary>
        /// Chooses the item that shortcuts should point to. It prefers another non-shortcut item
        /// with a different Key; if there is none, the first shortcut is turned back into a
        /// document by the restorer. For example, if the envelope holds document A (being deleted)
        /// and shortcuts S1 and S2, S1 is reverted and every item still flagged as a shortcut is
        /// retargeted to S1's path. The caller guarantees at least one shortcut exists; otherwise
        /// First would throw.
        /// </summary>
        private void ManageDeletedDocumentShortcuts(
            IEnumerable<SyncItem> documentSyncItemsWithSameEnvelopeId,
            SyncItem documentFileSyncItem,
            INdSyncStorage ndSyncStorage)
        {
            var nonDeletedDocumentFileSyncItem =
                documentSyncItemsWithSameEnvelopeId.FirstOrDefault(i => !i.IsShortcut && i.Key != documentFileSyncItem.Key);

            if (nonDeletedDocumentFileSyncItem == null)
            {
                var firstSyncItemShortcut = documentSyncItemsWithSameEnvelopeId.First(i => i.IsShortcut);
                syncItemRestorer.RevertShortcutToDocument(firstSyncItemShortcut, documentFileSyncItem, ndSyncStorage);
                nonDeletedDocumentFileSyncItem = firstSyncItemShortcut;
            }

            // This holds the full file-system path, which becomes the new target for the
            // shortcuts.
            var fileRelativePath = pathHelper.GetFileSystemFullPath(nonDeletedDocumentFileSyncItem.RelativePath);

            foreach (var shortcutSyncItem in documentSyncItemsWithSameEnvelopeId.Where(i => i.IsShortcut))
            {
                ndSyncFileSystemOperationHelper.ChangeShortcutTargetPath(shortcutSyncItem, fileRelativePath);
            }
        }

        /// <summary>
        /// Does nothing if the file is already gone. Delete errors are logged and not rethrown.
        /// </summary>
        private void DeleteSyncedDocumentFile(SyncItem documentSyncItem)
        {
            var filePath = pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
            var isAnyFileExisting = pathHelper.FileExists(filePath);
            if (!isAnyFileExisting)
            {
                return;
            }

            try
            {
                ndSyncFileSystemOperationHelper.DeleteItem(filePath, true, true);
            }
            catch (Exception exc)
            {
                exceptionLogger.Log(exc, true, false);
            }
        }

        /// <summary>
        /// Walks up the parent chain and stops at null, at a repository with a skipped folder, or
        /// at a folder that still has content. For example, with chain C3 → C2 → C1: if C3's folder
        /// is empty, its record is removed and the walk moves to C2; if C2's folder holds a file,
        /// the walk stops and C2 and C1 are kept.
        /// </summary>
        public void DeleteAncestorsContainersIfNeeded(NdContainer ancestorNdContainer, INdSyncStorage ndSyncStorage)
        {
            if (ancestorNdContainer == null)
            {
                return;
            }

            // Only the starting container is checked for a synchronized item; ancestors reached
            // inside the loop are not checked.
            var isContainerSynchronized = ndSyncStorage
                .SyncItems
                .GetSynchronizedItemsByEnvelopeId(ancestorNdContainer.EnvelopeId, ancestorNdContainer.UserId)
                .Any();
            if (isContainerSynchronized)
            {
                return;
            }

            while (ancestorNdContainer != null)
            {
                // The record is deleted only if the container has no child containers, and the
                // walk always ends here.
                if (ancestorNdContainer.IsRepositoryWithSkippedFolder)
                {
                    ndSyncStorage.NdContainers.DeleteNdContainerIfItHasNoChildContainers(ancestorNdContainer);
                    break;
                }

                // The action is empty because ancestors have no documents deleted here; the folder
                // is removed only if it is already empty.
                DeleteContainerFolder(ancestorNdContainer, ndContainer =>
                    {
                    }, out var doesFolderContainNotSyncedContent);

                if (doesFolderContainNotSyncedContent)
                {
                    break;
                }

                // The parent is read before Remove, and the loop continues from it.
                var parentContainer = ancestorNdContainer.ParentContainer;

                ndSyncStorage.NdContainers.Remove(ancestorNdContainer);
                circuitBreakerManager.ProcessNdContainerRemoval(ancestorNdContainer);

                ancestorNdContainer = parentContainer;
            }
        }

        /// <summary>
        /// Runs the content action while the container's directories are unlocked, then deletes the
        /// folder only if it is empty. The out flag is true only when the folder still has content.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        private void DeleteContainerFolder(NdContainer ndContainerToDelete, Action<NdContainer> deleteContainerContentAction,
            out bool doesFolderContainNotSyncedContent)
        {
            doesFolderContainNotSyncedContent = false;

            try
            {
                // Disposable.Empty lets the using block run the same way whether or not a lock was
                // taken.
                IDisposable directoriesLock = Disposable.Empty;

                var ndContainerToDeletePath = pathHelper.GetFileSystemFullPath(ndContainerToDelete.ContainerLocalPath);

                if (pathHelper.DirectoryExists(ndContainerToDeletePath))
                {
                    directoriesLock = directoryAccessManager.UnlockDirectories(ndContainerToDelete);
                }

                using (directoriesLock)
                {
                    deleteContainerContentAction?.Invoke(ndContainerToDelete);

                    // The folder may already be gone, or may have been removed by the content
                    // action. In that case the flag stays false and the caller treats the folder
                    // as deleted.
                    if (!pathHelper.DirectoryExists(ndContainerToDeletePath))
                    {
                        return;
                    }

                    var isContainerDirectoryEmpty = environmentHelper.IsDirectoryEmpty(ndContainerToDeletePath);

                    if (!isContainerDirectoryEmpty)
                    {
                        doesFolderContainNotSyncedContent = true;
                        return;
                    }

                    ndSyncFileSystemOperationHelper.DeleteItem(ndContainerToDeletePath, false, true);
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception, true, false);
            }
        }

        public void DeleteNdContainerWithChildContainers(NdContainer ndContainerToDelete,
            INdSyncStorage ndSyncStorage, bool isContainerDeletedOnWeb)
        {
            // The container itself joins its descendants so that all of them go through one
            // ordered pass.
            var foldersToDelete = new List<NdContainer>
            {
                ndContainerToDelete
            };

            var childContainers = ndSyncStorage.NdContainers.GetAllChildNdContainers(ndContainerToDelete);
            foldersToDelete.AddRange(childContainers);

            // Sorting by path length, longest first, processes deeper folders before their
            // parents: "A/B/C" (5), "A/B" (3), then "A" (1). A parent whose children were fully
            // deleted is then empty when its turn comes. Null paths count as length 0 and go last.
            foreach (var childNdContainer in foldersToDelete.OrderByDescending(ndContainer =>
                         ndContainer.ContainerLocalPath?.Length ?? 0))
            {
                DeleteNdContainerFolder(childNdContainer, ndSyncStorage, isContainerDeletedOnWeb);
            }
        }

        /// <summary>
        /// A repository with a skipped folder loses only its record, and only when it has no child
        /// containers. Otherwise the container's own sync item is removed and unregistered from
        /// synchronization, its synchronized documents are deleted inside the unlocked folder, and
        /// the record is removed once the folder is empty or gone.
        /// </summary>
        public void DeleteNdContainerFolder(NdContainer ndContainerToDelete, INdSyncStorage ndSyncStorage,
            bool isContainerDeletedOnWeb)
        {
            if (ndContainerToDelete.IsRepositoryWithSkippedFolder)
            {
                ndSyncStorage.NdContainers.DeleteNdContainerIfItHasNoChildContainers(ndContainerToDelete);
                return;
            }

            // The container's own sync item is matched by envelope ID and user.
            var ndContainerToDeleteSyncItem = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(
                ndContainerToDelete.EnvelopeId, ndContainerToDelete.UserId).FirstOrDefault();

            if (ndContainerToDeleteSyncItem != null)
            {
                var removeSyncItemModel = new SynchronizationActionModel().InitModel(
                    ndSyncStorage, typeof(SyncItem), () =>
                    {
                        ndSyncStorage.SyncItems.Remove(ndContainerToDeleteSyncItem);
                        containersToSynchronizeManager.RemoveContainer(ndContainerToDeleteSyncItem);
                        ndSyncStorage.SaveChanges();
                    });

                synchronizationFactory.CreateSynchronizationAction(removeSyncItemModel).RunAction();
            }
            
            DeleteContainerFolder(ndContainerToDelete, ndContainer =>
            {
                // Only non-container children that are synchronized are deleted here. Child
                // containers are handled by the ordering in DeleteNdContainerWithChildContainers.
                var childSyncItems = ndSyncStorage.SyncItems.GetChildren(ndContainerToDelete.EnvelopeId,
                    ndContainerToDelete.UserId);

                foreach (var containerChildItem in childSyncItems.Where(containerChildItem =>
                             !containerChildItem.IsContainer && containerChildItem.IsSynchronized))
                {
                    DeleteSynchronizedDocument(containerChildItem, ndSyncStorage, isContainerDeletedOnWeb);
                }
            }, out var doesFolderContainNotSyncedContent);

            // If content remains, the container record and the folder are kept, although the
            // container's sync item was already removed above.
            if (doesFolderContainNotSyncedContent)
            {
                return;
            }

            // The container is removed from the set without SaveChanges in this method.
            ndSyncStorage.NdContainers.Remove(ndContainerToDelete);
            circuitBreakerManager.ProcessNdContainerRemoval(ndContainerToDelete);
        }
    }
}

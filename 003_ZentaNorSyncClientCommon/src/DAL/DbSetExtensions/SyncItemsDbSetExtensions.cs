/*
 * Query helpers on the SyncItem set that find items by user plus either local directory path,
 * envelope id or parent container id. They also walk container trees, rewrite stored paths and
 * stage new unsynchronized rows. Each item keeps its directory in LocalPath and its own name in
 * LocalName, so path lookups split a full path into those two parts. Most methods return
 * unexecuted queries that run when enumerated, while the tree walkers issue one query per
 * container visited. Methods that change or add entities only touch the context's objects, so the
 * caller's SaveChanges must follow for anything to persist.
 */
namespace ZentaNor.SyncClient.Common.DAL.DbSetExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.IO;
    using System.Linq;
    using Models;

    public static class SyncItemsDbSetExtensions
    {
        public static IQueryable<SyncItem> GetTrackedChildItemsByPath(this DbSet<SyncItem> syncItemsDbSet, SyncItem containerSyncItem)
        {
            return GetTrackedChildItemsByPath(syncItemsDbSet, containerSyncItem.RelativePath, containerSyncItem.UserId);
        }

        public static IQueryable<SyncItem> GetTrackedChildItemsByPath(this DbSet<SyncItem> syncItemsDbSet, NdContainer container)
        {
            return GetTrackedChildItemsByPath(syncItemsDbSet, container.ContainerLocalPath, container.UserId);
        }

        public static IQueryable<SyncItem> GetTrackedChildItemsByPath(this DbSet<SyncItem> syncItemsDbSet, string parentPath, string userId)
        {
            // Appending the separator keeps sibling folders with a shared prefix out: for parent
            // "A\B", LocalPath "A\B" (direct children) and "A\B\C" (deeper items) match, but
            // "A\BC" does not.
            var parentPathWithDirectorySeparator = parentPath + Path.DirectorySeparatorChar;
            
            return syncItemsDbSet.Where(i => i.UserId == userId && (i.LocalPath == parentPath || i.LocalPath.StartsWith(parentPathWithDirectorySeparator)));
        }

        public static IQueryable<SyncItem> GetDirectChildItemsByPath(this DbSet<SyncItem> syncItemsDbSet, string parentPath, string userId)
        {
            return syncItemsDbSet.Where(i => i.LocalPath == parentPath && i.UserId == userId);
        }

        public static void UpdateChildLocalPathsAfterChangingParentFolderPath(this DbSet<SyncItem> syncItemsDbSet, string parentFolderOldRelativePath, 
            string parentFolderNewRelativePath, string userId)
        {
            var childItems = syncItemsDbSet.GetTrackedChildItemsByPath(parentFolderOldRelativePath, userId);
            foreach (var childItem in childItems)
            {
                // Each descendant's LocalPath is re-prefixed by cutting the old parent's length:
                // with old "A\B" and new "A\X", a LocalPath of "A\B\C" keeps "\C" and becomes
                // "A\X\C", and "A\B" itself becomes "A\X". Only the loaded entities change;
                // nothing is saved here.
                var childRelativePath = childItem.LocalPath.Substring(parentFolderOldRelativePath.Length);

                childItem.LocalPath = parentFolderNewRelativePath + childRelativePath;
            }
        }

        public static IQueryable<SyncItem> GetSynchronizedContainers(this DbSet<SyncItem> syncItemsDbSet, string userId)
        {
            // Only containers that are both synchronized and linked count, and the tree walk below
            // searches within this set alone.
            return syncItemsDbSet.Where(i =>
                i.UserId == userId && i.IsContainer && i.IsSynchronized && i.IsLinked);
        }

        public static IEnumerable<SyncItem> GetSynchonizedContainerWithItsSubContainers(this DbSet<SyncItem> syncItemsDbSet, SyncItem containerSyncItem)
        {
            return GetSynchonizedContainerWithItsSubContainers(syncItemsDbSet, containerSyncItem.EnvelopeId, containerSyncItem.UserId);
        }

        /// <summary>
        /// Depth-first walk from the container with the given envelope id, returning it first and
        /// then every synchronized, linked container reached through ParentContainerEnvelopeId
        /// links. A child that fails that filter is left out, together with everything beneath it.
        /// Returns an empty sequence when the start container is not itself a synchronized, linked
        /// container of the user.
        /// </summary>
        public static IEnumerable<SyncItem> GetSynchonizedContainerWithItsSubContainers(this DbSet<SyncItem> syncItemsDbSet, string containerId, string userId)
        {
            var existingContainers = syncItemsDbSet.GetSynchronizedContainers(userId);

            var parentSyncItem = existingContainers.FirstOrDefault(syncItem => syncItem.EnvelopeId == containerId);
            if (parentSyncItem == null)
            {
                return Enumerable.Empty<SyncItem>();
            }

            var result = new List<SyncItem>
            {
                parentSyncItem
            };

            var parentStack = new Stack<SyncItem>();
            parentStack.Push(parentSyncItem);

            while (parentStack.Any())
            {
                var currentParent = parentStack.Pop();
                var parentContainerId = currentParent.EnvelopeId;
                // existingContainers is still a query, so each popped parent runs its own database
                // query for its children.
                var childItems = existingContainers.Where(syncItem => syncItem.ParentContainerEnvelopeId == parentContainerId);

                foreach (var childItem in childItems)
                {
                    result.Add(childItem);
                    parentStack.Push(childItem);
                }
            }

            return result;
        }

        public static IEnumerable<SyncItem> GetChildItems(this DbSet<SyncItem> syncItemsDbSet, SyncItem parentSyncItem)
        {
            // Non-containers have no children, so no query is made.
            if (!parentSyncItem.IsContainer)
            {
                return Enumerable.Empty<SyncItem>();
            }

            return GetChildItems(syncItemsDbSet, parentSyncItem.EnvelopeId, parentSyncItem.UserId);
        }

        /// <summary>
        /// Collects the direct children of the given container and then, recursively, those of
        /// every child container, popping containers from a stack and unioning each one's children
        /// into one composed query. Union drops duplicate rows, and the returned sequence is that
        /// query, executed when enumerated; finding the containers already queries once per
        /// container. For container X holding F1 and C1, where C1 holds F2, the result is F1, C1
        /// and F2.
        /// </summary>
        public static IEnumerable<SyncItem> GetChildItems(this DbSet<SyncItem> syncItemsDbSet, string parentContainerEnvelopeId, string userId)
        {
            var parentContainersStack = new Stack<SyncItem>();

            var childItems = syncItemsDbSet.GetChildren(parentContainerEnvelopeId, userId);

            foreach (var childContainer in childItems.Where(i => i.IsContainer))
            {
                parentContainersStack.Push(childContainer);
            }
                
            while (parentContainersStack.Any())
            {
                var currentParentContainer = parentContainersStack.Pop();
                var childContainers = syncItemsDbSet.GetChildren(currentParentContainer);
                childItems = childItems.Union(childContainers);

                foreach (var childContainer in childContainers.Where(i => i.IsContainer))
                {
                    parentContainersStack.Push(childContainer);
                }
            }

            return childItems;
        }

        public static IQueryable<SyncItem> GetTrackedItemsByPath(this DbSet<SyncItem> syncItemsDbSet, string path, string userId)
        {
            // The full path is split into directory and name to match LocalPath and LocalName, and
            // both sides are lower-cased, so "Docs\Report.DOCX" finds a row stored as "docs" and
            // "report.docx".
            var fileName = Path.GetFileName(path);
            var directoryPath = Path.GetDirectoryName(path);
            return syncItemsDbSet.Where(i => i.UserId == userId && i.LocalPath.ToLower() == directoryPath.ToLower() && i.LocalName.ToLower() == fileName.ToLower());
        }

        public static SyncItem GetNdContainerSyncItem(this DbSet<SyncItem> syncItemsDbSet, NdContainer ndContainer)
        {
            return syncItemsDbSet.GetSynchronizedItemsByEnvelopeId(ndContainer.EnvelopeId, ndContainer.UserId).FirstOrDefault();
        }

        /// <summary>
        /// Matches on envelope id and user only; the IsSynchronized flag is not checked, and one
        /// envelope id can have several rows, as the shortcut lookup below relies on.
        /// </summary>
        public static IQueryable<SyncItem> GetSynchronizedItemsByEnvelopeId(this DbSet<SyncItem> syncItemsDbSet, string itemEnvelopeId, string userId)
        {
            return syncItemsDbSet.Where(i => i.EnvelopeId == itemEnvelopeId && i.UserId == userId);
        }

        public static SyncItem GetTrackedContainerByPath(this DbSet<SyncItem> syncItemsDbSet, string path, string userId)
        {
            return syncItemsDbSet.GetTrackedItemsByPath(path, userId).FirstOrDefault(c => c.IsContainer);
        }

        public static IQueryable<SyncItem> GetChildren(this DbSet<SyncItem> syncItemsDbSet, SyncItem containerSyncItem)
        {
            return GetChildren(syncItemsDbSet, containerSyncItem.EnvelopeId, containerSyncItem.UserId);
        }

        public static IQueryable<SyncItem> GetChildren(this DbSet<SyncItem> syncItemsDbSet, string parentContainerEnvelopeId, string userId)
        {
            return syncItemsDbSet.Where(i => i.UserId == userId && i.ParentContainerEnvelopeId == parentContainerEnvelopeId);
        }
        
        public static IQueryable<SyncItem> GetChangeCommandTargetSyncItems(this DbSet<SyncItem> syncItemsDbSet, ChangeCommand changeCommand)
        {
            return syncItemsDbSet.GetSynchronizedItemsByEnvelopeId(changeCommand.ItemId, changeCommand.UserId);
        }

        public static IQueryable<SyncItem> GetPushActionTargetItems(this DbSet<SyncItem> syncItemsDbSet, Infrastructure.Syncing.Push.Models.PushActionInfo pushActionInfo)
        {
            var pushActionTargetItems = syncItemsDbSet.GetSynchronizedItemsByEnvelopeId(pushActionInfo.ItemEnvelopeId, pushActionInfo.UserId);

            // When the push action names a parent container, only rows under that parent are kept,
            // which tells apart rows sharing the envelope id; a blank or whitespace parent id
            // keeps all matches.
            if (!string.IsNullOrWhiteSpace(pushActionInfo.ParentContainerEnvelopeId))
            {
                return pushActionTargetItems.Where(i => i.ParentContainerEnvelopeId == pushActionInfo.ParentContainerEnvelopeId);
            }

            return pushActionTargetItems;
        }

        public static SyncItem GetPushActionTargetParentContainer(this DbSet<SyncItem> syncItemsDbSet, Infrastructure.Syncing.Push.Models.PushActionInfo pushActionInfo)
        {
            // Returns null when no container of the user carries the action's parent envelope id.
            return syncItemsDbSet.FirstOrDefault(i => i.IsContainer && i.UserId == pushActionInfo.UserId && i.EnvelopeId == pushActionInfo.ParentContainerEnvelopeId);
        }

        public static SyncItem GetParentContainerSyncItem(this DbSet<SyncItem> syncItemsDbSet, string itemRelativePath
            , string userId)
        {
            // The parent's path is the item's directory part, which GetTrackedContainerByPath
            // splits again: "A\B\file.txt" gives "A\B", matched as LocalPath "A" and LocalName
            // "B".
            var parentContainerRelativePath = Path.GetDirectoryName(itemRelativePath);

            return syncItemsDbSet.GetTrackedContainerByPath(parentContainerRelativePath, userId);
        }

        public static SyncItem GetParentContainerSyncItem(this DbSet<SyncItem> syncItemsDbSet, SyncItem syncItem)
        {
            // Looks the parent up by its stored envelope id instead of by path, giving the first
            // match or null.
            return syncItemsDbSet.GetSynchronizedItemsByEnvelopeId(syncItem.ParentContainerEnvelopeId, syncItem.UserId).FirstOrDefault();
        }

        public static SyncItem GetNonShortcutSyncItem(this DbSet<SyncItem> syncItemsDbSet, SyncItem documentSyncItem)
        {
            // A non-shortcut is returned as is. For a shortcut, all rows with the same envelope id
            // are loaded into memory and the first non-shortcut is returned, or null if every row
            // is a shortcut.
            return !documentSyncItem.IsShortcut ? documentSyncItem : syncItemsDbSet.GetSynchronizedItemsByEnvelopeId(documentSyncItem.EnvelopeId, documentSyncItem.UserId).ToList().FirstOrDefault(syncItem => !syncItem.IsShortcut);
        }

        public static bool IsSyncItemLinked(this DbSet<SyncItem> syncItemsDbSet, SyncItem syncItemToCheck)
        {
            // Does not query the set; a null item counts as not linked.
            return syncItemToCheck?.IsLinked ?? false;
        }

        public static SyncItem SaveNotSynchronizedItem(this DbSet<SyncItem> syncItemsDbSet, string itemRelativePath,
            string parentContainerEnvelopeId, DateTime itemCreationDateUtc, DateTime lastModifiedDateUtc,
            string userId, bool isContainer)
        {
            var fileName = Path.GetFileName(itemRelativePath);
            var directoryPath = Path.GetDirectoryName(itemRelativePath);

            // The new row is linked but not synchronized, and NdName starts equal to LocalName.
            var newSyncItem = new SyncItem
            {
                UserId = userId,
                ParentContainerEnvelopeId = parentContainerEnvelopeId,
                LocalName = fileName,
                NdName = fileName,
                LocalPath = directoryPath,
                IsContainer = isContainer,
                IsLinked = true,
                IsSynchronized = false,
                CreationDateUtc = itemCreationDateUtc,
                LastModifiedDateUtc = lastModifiedDateUtc,
            };

            // The id is computed from the populated item, so it is set only after the initializer
            // has filled the other fields. Add only stages the row and hands back the same entity;
            // it is written by the caller's SaveChanges.
            newSyncItem.EnvelopeId = Helpers.LocalNotSyncedItemsIdProvider.GetLocalNotSyncedItemId(newSyncItem);

            return syncItemsDbSet.Add(newSyncItem);
        }
    }
}

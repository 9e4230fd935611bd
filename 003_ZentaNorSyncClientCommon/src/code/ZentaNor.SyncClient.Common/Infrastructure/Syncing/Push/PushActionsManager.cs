/*
 * Keeps an in-memory queue of pending push action infos behind a one-slot semaphore, and merges
 * each new entry into what is already queued. A delete removes stored entries for its path and
 * everything under it, and is not stored at all if a create for that path was still queued. A
 * rename that continues an already stored rename is merged into it; other renames go to the front
 * and all other kinds to the back. TakePushAction removes the head and builds an action from it
 * through the factory, and ProcessPushActionResult then rewrites still-queued entries after a
 * folder create or a successful rename. PushActionAvailableEvent is set after an entry is stored
 * and reset when taking or deleting leaves the queue empty, so a consumer can block on it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Reactive.Disposables;
using System.Collections.Generic;

using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;

using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public class PushActionsManager : IPushActionsManager
    {
        private readonly IPushActionFactory pushActionFactory;
        private readonly IPathHelper pathHelper;

        /// <summary>
        /// SemaphoreSlim is not reentrant, so the private helpers run under the caller's hold and
        /// must never call GetManageLock themselves, or the thread blocks on itself.
        /// </summary>
        private readonly SemaphoreSlim manageLock;
        /// <summary>
        /// Order matters: TakePushActionInfo always removes index 0, renames are inserted at index
        /// 0, and other entries are appended.
        /// </summary>
        private readonly List<PushActionInfo> storedPushActionsInfo;

        public PushActionsManager(IPushActionFactory pushActionFactory,
            IPathHelper pathHelper)
        {
            this.pushActionFactory = pushActionFactory;
            this.pathHelper = pathHelper;

            manageLock = new SemaphoreSlim(1, 1);

            // Starts unset because the queue starts empty; waiters block until the first entry is
            // stored.
            PushActionAvailableEvent = new ManualResetEventSlim(false);

            storedPushActionsInfo = new List<PushActionInfo>();
        }

        public ManualResetEventSlim PushActionAvailableEvent { get; }

        public bool CheckIfHasPushActions()
        {
            using (GetManageLock())
            {
                return storedPushActionsInfo.Any();
            }
        }

        public bool CheckIfContainsFolderPushAction()
        {
            using (GetManageLock())
            {
                // An entry whose IsItemFile is false is treated as a folder action.
                return storedPushActionsInfo.Any(action => !action.IsItemFile);
            }
        }

        public bool CheckIfContainsPushActionFor(SyncItem trackedItem)
        {
            using (GetManageLock())
            {
                // Exact string equality, so entries for items inside a folder at that path do not
                // count.
                return storedPushActionsInfo
                    .Any(action => action.ItemRelativePath == trackedItem.RelativePath);
            }
        }

        /// <summary>
        /// The lock is taken once per entry, so other threads may take or inspect the queue between
        /// entries of one batch.
        /// </summary>
        public void Add(IEnumerable<PushActionInfo> pushActionsInfo)
        {
            foreach (var pushActionInfo in pushActionsInfo)
            {
                using (GetManageLock())
                {
                    // Contains relies on PushActionInfo's Equals; an entry judged a duplicate is
                    // skipped before any merging, so it changes nothing.
                    if (!storedPushActionsInfo.Contains(pushActionInfo))
                        StorePushActionInfo(pushActionInfo);
                }
            }
        }

        public void Clear()
        {
            using (GetManageLock())
                storedPushActionsInfo.Clear();
        }

        /// <summary>
        /// Returns null on an empty queue; otherwise the head is removed and turned into an action
        /// while the lock is still held.
        /// </summary>
        public PushActionBase TakePushAction()
        {
            using (GetManageLock())
            {
                var takenPushActionInfo = TakePushActionInfo();

                return takenPushActionInfo == null
                        ? null
                        : pushActionFactory.CreatePushAction(takenPushActionInfo);
            }
        }

        /// <summary>
        /// Only a non-skipped folder create or a successful rename changes stored entries; any
        /// other action and result pair is ignored.
        /// </summary>
        public void ProcessPushActionResult(PushActionBase pushAction, PushActionResult pushActionResult)
        {
            if (CheckIfFolderCreationPushActionSuccessful(pushAction, pushActionResult))
            {
                using (GetManageLock())
                {
                    UpdateFolderSubitemsStoredPushActionsInfoWithParentContainerId(pushAction);
                }
            }
            else if (CheckIfRenamePushActionSuccessful(pushAction, pushActionResult))
            {
                using (GetManageLock())
                {
                    UpdateRenamedItemStoredPushActionsInfoPaths(pushAction);

                    if (!pushAction.IsItemFile)
                        UpdateFolderChildrenStoredPushActionsInfoPaths(pushAction);
                }
            }
        }

        /// <summary>
        /// Blocks until the semaphore is free and returns a disposable whose disposal releases it,
        /// so a using block bounds the hold.
        /// </summary>
        private IDisposable GetManageLock()
        {
            manageLock.Wait();

            return Disposable.Create(() =>
            {
                manageLock.Release();
            });
        }

        private PushActionInfo TakePushActionInfo()
        {
            var pushActionInfo = storedPushActionsInfo.FirstOrDefault();

            if (pushActionInfo != null)
                storedPushActionsInfo.RemoveAt(0);

            // Runs even when nothing was taken, so after this call the event is reset whenever the
            // queue is empty.
            UpdatePushActionAvailability();

            return pushActionInfo;
        }

        /// <summary>
        /// A create counts as a folder creation if its result was not skipped and it carries either
        /// an ItemNdContainer or sync info marked as a container.
        /// </summary>
        private bool CheckIfFolderCreationPushActionSuccessful(PushActionBase pushAction, PushActionResult pushActionResult)
        {
            if (pushAction.Type != PushActionType.Create || pushActionResult.WasSkipped)
                return false;

            return pushAction.ItemNdContainer != null
                || (pushAction.ItemSyncInfo != null && pushAction.ItemSyncInfo.IsContainer);
        }

        private bool CheckIfRenamePushActionSuccessful(PushActionBase pushAction, PushActionResult pushActionResult)
        {
            return pushAction.IsRename()
                && pushActionResult.WasSuccessfullyExecuted;
        }

        private void StorePushActionInfo(PushActionInfo pushActionInfo)
        {
            ManageStoredPushActions(pushActionInfo, out var shouldPushActionInfoBeStored);

            if (!shouldPushActionInfoBeStored)
                return;

            // A rename is taken next, ahead of everything queued before it; every other kind keeps
            // arrival order.
            if (pushActionInfo.ActionType == PushActionType.Rename)
                storedPushActionsInfo.Insert(0, pushActionInfo);
            else
                storedPushActionsInfo.Add(pushActionInfo);

            UpdatePushActionAvailability();
        }

        /// <summary>
        /// Only deletes and renames can be absorbed; every other action type is stored.
        /// </summary>
        private void ManageStoredPushActions(PushActionInfo pushActionInfo, out bool shouldPushActionInfoBeStored)
        {
            shouldPushActionInfoBeStored = true;

            if (pushActionInfo.ActionType.IsDelete())
            {
                ManageStoredPushActionsForDeletion(pushActionInfo, out shouldPushActionInfoBeStored);
            }
            else if (pushActionInfo.ActionType == PushActionType.Rename)
            {
                ManageStoredPushActionsForRename(pushActionInfo, out shouldPushActionInfoBeStored);
            }
        }

        /// <summary>
        /// Example: the queue holds Create and Update for /A/x.txt and a Delete for /A/x.txt
        /// arrives; both entries are removed and, since one was a create, the delete is dropped
        /// too.
        /// </summary>
        private void ManageStoredPushActionsForDeletion(PushActionInfo deletionPushActionInfo, out bool shouldStorePushActionInfo)
        {
            shouldStorePushActionInfo = true;

            // Snapshot with ToList because these entries are removed from the underlying list
            // further down while the snapshot is still read.
            var sameTargetStoredPushActionsInfo = GetStoredPushActionsInfoByRelativePath(deletionPushActionInfo.ItemRelativePath).ToList();

            if (CheckIfContainsCreationForDeletedItem(sameTargetStoredPushActionsInfo))
                shouldStorePushActionInfo = false;

            // Runs before the removal so the stored rename can still be found; the children
            // removal below then uses the delete's possibly rewritten path.
            UpdateDeletionPushActionInfoPathIfItemWasRenamedBefore(sameTargetStoredPushActionsInfo, deletionPushActionInfo);

            RemoveStoredPushActionsInfo(sameTargetStoredPushActionsInfo);

            RemoveItemChildrenStoredPushActionsInfo(deletionPushActionInfo);

            // Needed because the removals may have emptied the queue; the event is set again only
            // if the delete ends up stored.
            UpdatePushActionAvailability();
        }

        private IEnumerable<PushActionInfo> GetStoredPushActionsInfoByRelativePath(string relativePath)
        {
            return storedPushActionsInfo.Where(actionInfo => actionInfo.ItemRelativePath == relativePath);
        }

        private bool CheckIfContainsCreationForDeletedItem(IEnumerable<PushActionInfo> sameTargetStoredPushActionsInfo)
        {
            return sameTargetStoredPushActionsInfo.Any(actionInfo => actionInfo.ActionType == PushActionType.Create);
        }

        private void UpdateDeletionPushActionInfoPathIfItemWasRenamedBefore(IEnumerable<PushActionInfo> sameTargetStoredPushActionsInfo, PushActionInfo deletionPushActionInfo)
        {
            var renameActionInfo = sameTargetStoredPushActionsInfo.FirstOrDefault(actionInfo => actionInfo.ActionType == PushActionType.Rename);

            if (renameActionInfo != null)
                deletionPushActionInfo.ItemRelativePath = pathHelper.GetRenamedItemPreviousPath(renameActionInfo.ItemRelativePath, renameActionInfo.ItemPreviousName);
        }

        private void ManageStoredPushActionsForRename(PushActionInfo renamePushActionInfo, out bool shouldStorePushActionInfo)
        {
            shouldStorePushActionInfo = true;

            // A stored rename whose current path equals this derived path is an earlier rename of
            // the same item.
            var renamedItemCurrentPath = pathHelper.GetRenamedItemPreviousPath(renamePushActionInfo.ItemRelativePath, renamePushActionInfo.ItemPreviousName);
            var previousRenamePushActionInfo = GetStoredPushActionsInfoByRelativePath(renamedItemCurrentPath)
                                                .FirstOrDefault(actionInfo => actionInfo.ActionType == PushActionType.Rename);

            if (previousRenamePushActionInfo == null)
                return;

            // The new rename is dropped and the earlier entry keeps its queue position with the
            // final path.
            shouldStorePushActionInfo = false;

            previousRenamePushActionInfo.ItemRelativePath = renamePushActionInfo.ItemRelativePath; // Renaming item `/A1` to `/A2` and then to `/A3` can be considered as item `/A1` being renamed to `/A3`.
        }

        /// <summary>
        /// Appending the separator keeps siblings that share a prefix out: children of /A match
        /// /A/..., not /AB.
        /// </summary>
        private IEnumerable<PushActionInfo> GetStoredChildPushActionsInfo(string parentItemRelativePath)
        {
            var parentItemRelativePathWithDirectorySeparator = parentItemRelativePath + Path.DirectorySeparatorChar;

            // Deferred query over the live list, so callers that modify the list or the matched
            // paths must snapshot it first.
            return storedPushActionsInfo.Where(actionInfo => actionInfo.ItemRelativePath.StartsWith(parentItemRelativePathWithDirectorySeparator));
        }

        /// <summary>
        /// Only direct children match, since each entry's parent directory is compared, ignoring
        /// case, with the created folder's path; deeper descendants keep their old parent id.
        /// </summary>
        private void UpdateFolderSubitemsStoredPushActionsInfoWithParentContainerId(PushActionBase folderCreationPushAction)
        {
            foreach (var actionInfo in storedPushActionsInfo.Where(actionInfo => folderCreationPushAction.ItemRelativePath.Equals(Path.GetDirectoryName(actionInfo.ItemRelativePath), System.StringComparison.OrdinalIgnoreCase)))
            {
                // The sync info's envelope id wins; the container's id is used only when that one
                // is null.
                actionInfo.ParentContainerEnvelopeId = folderCreationPushAction.ItemSyncInfo?.EnvelopeId
                                                       ?? folderCreationPushAction.ItemNdContainer?.EnvelopeId;
            }
        }

        /// <summary>
        /// Entries still aimed at the pre-rename path are moved to the new path so later actions
        /// address the renamed item.
        /// </summary>
        private void UpdateRenamedItemStoredPushActionsInfoPaths(PushActionBase renamePushAction)
        {
            var renamedItemCurrentPath = pathHelper.GetRenamedItemPreviousPath(renamePushAction.ItemRelativePath, renamePushAction.ItemPreviousName);

            foreach (var actionInfo in GetStoredPushActionsInfoByRelativePath(renamedItemCurrentPath))
                actionInfo.ItemRelativePath = renamePushAction.ItemRelativePath;
        }

        private void UpdateFolderChildrenStoredPushActionsInfoPaths(PushActionBase folderRenamingPushAction)
        {
            var folderCurrentPath = pathHelper.GetRenamedItemPreviousPath(folderRenamingPushAction.ItemRelativePath, folderRenamingPushAction.ItemPreviousName);

            // Snapshot before the loop because rewriting the paths would otherwise change what the
            // lazy prefix filter matches while it is being enumerated.
            var childPushActionsInfoToUpdatePath = GetStoredChildPushActionsInfo(folderCurrentPath).ToList();

            foreach (var actionInfo in childPushActionsInfoToUpdatePath)
            {
                var childNewPath = pathHelper.UpdateChildPathAfterFolderRenaming(actionInfo.ItemRelativePath, folderCurrentPath, folderRenamingPushAction.ItemRelativePath);
                actionInfo.ItemRelativePath = childNewPath;
            }
        }

        /// <summary>
        /// Removes entries at any depth under the path, so a deleted folder takes all its queued
        /// descendants with it.
        /// </summary>
        private void RemoveItemChildrenStoredPushActionsInfo(PushActionInfo parentPushActionInfo)
        {
            var childPushActionsInfoToRemove = GetStoredChildPushActionsInfo(parentPushActionInfo.ItemRelativePath);

            // ToList is required: removing from the list while its Where is still enumerating
            // would throw.
            RemoveStoredPushActionsInfo(childPushActionsInfoToRemove.ToList());
        }

        private void RemoveStoredPushActionsInfo(ICollection<PushActionInfo> pushActionsInfoToRemove)
        {
            foreach (var pushActionInfo in pushActionsInfoToRemove)
                storedPushActionsInfo.Remove(pushActionInfo);
        }

        /// <summary>
        /// The single place that keeps the event in step with the queue; every path that stores,
        /// deletes or takes calls it.
        /// </summary>
        private void UpdatePushActionAvailability()
        {
            if (storedPushActionsInfo.Any())
                PushActionAvailableEvent.Set();
            else
                PushActionAvailableEvent.Reset();
        }
    }
}

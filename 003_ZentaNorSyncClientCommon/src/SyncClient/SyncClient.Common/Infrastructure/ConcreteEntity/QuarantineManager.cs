/*
 * Quarantines circuit breaker activities, which are pending local changes held back from sync.
 * Each activity is undone by its kind: created or updated items are moved into a per-user
 * quarantine folder, deleted items are queued to be recreated on the next sync, and renames are
 * reverted to the synced name. The public entry point ensures the folder exists and orders the
 * batch. It then runs each activity through a lazy iterator that yields every activity it changed.
 * After that it removes the handled activity and passes the changed ones to the change notifier to
 * be saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class QuarantineManager : IQuarantineManager
    {
        /// <summary>
        /// Collaborators supplied by the constructor; the class keeps no other state, so every call
        /// works only on the activities and storage passed in.
        /// </summary>
        private readonly IQuarantineFolderManager quarantineFolderManager;
        private readonly ISyncItemRestorer syncItemRestorer;
        private readonly ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter;
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly ICircuitBreakerActivityChangeNotifier<CircuitBreakerActivity> circuitBreakerActivityChangeNotifier;
        private readonly ICircuitBreakerLogger circuitBreakerLogger;

        public QuarantineManager(IQuarantineFolderManager quarantineFolderManager,
            ISyncItemRestorer syncItemRestorer,
            ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            ICircuitBreakerActivityChangeNotifier<CircuitBreakerActivity> circuitBreakerActivityChangeNotifier,
            ICircuitBreakerLogger circuitBreakerLogger)
        {
            this.quarantineFolderManager = quarantineFolderManager;
            this.syncItemRestorer = syncItemRestorer;
            this.circuitBreakerActivitiesAdapter = circuitBreakerActivitiesAdapter;
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.circuitBreakerActivityChangeNotifier = circuitBreakerActivityChangeNotifier;
            this.circuitBreakerLogger = circuitBreakerLogger;
        }

        public void QuarantineCircuitBreakerActivities(IEnumerable<CircuitBreakerActivity> circuitBreakerActivities,
            INdSyncStorage ndSyncStorage)
        {
            // An empty batch returns before the quarantine folder is created or any storage is
            // touched.
            if (!circuitBreakerActivities.Any())
            {
                return;
            }

            // The whole batch is taken to belong to one user: the first activity's user id is the
            // only one used to create the folder.
            var userId = circuitBreakerActivities.First().UserId;

            if (!quarantineFolderManager.CheckIfFolderExists())
            {
                quarantineFolderManager.CreateQuarantineFolder(userId, ndSyncStorage);
            }

            // The list is sorted once here, before anything is moved, so the sort sees the paths
            // as they were when the batch arrived.
            var orderedCircuitBreakerActivitiesToQuarantine = SortCircuitBreakerActivitiesToQuarantine(circuitBreakerActivities.ToList());

            foreach (var activity in orderedCircuitBreakerActivitiesToQuarantine)
            {
                // The modified list includes the activity itself plus any child activities whose
                // paths were rewritten or that were removed.
                var modifiedActivities = QuarantineAndLogActivity(activity, ndSyncStorage).ToList();

                // The handled activity is removed before the save, so the notifier only saves and
                // reports what was changed.
                circuitBreakerActivitiesAdapter.RemoveCircuitBreakerActivity(activity, ndSyncStorage);

                circuitBreakerActivityChangeNotifier.SaveAndNotifyAboutModifiedActivities(modifiedActivities, ndSyncStorage);
            }
        }

        private IEnumerable<CircuitBreakerActivity> SortCircuitBreakerActivitiesToQuarantine(
            List<CircuitBreakerActivity> circuitBreakerActivitiesToQuarantine)
        {
            // Despite the variable name, renames are sorted by descending relative path length, so
            // deeper items are reverted before their parent folders. For example, "A/B/c.txt" is
            // handled before "A/B", and its path still matches the disk.
            var renameActivitiesOrderedByLeastRelativePathLength = circuitBreakerActivitiesToQuarantine
                .Where(activity => activity.IsRenamed())
                .OrderByDescending(activity => activity.RelativePath.Length);

            var createRemoveAndUpdateActivities = circuitBreakerActivitiesToQuarantine
                .Where(activity => !activity.IsRenamed());

            // Non-rename activities come first, then renames. Union, unlike Concat, also drops any
            // activity equal, by the type's default equality, to one already yielded.
            return createRemoveAndUpdateActivities.Union(renameActivitiesOrderedByLeastRelativePathLength);
        }

        private IEnumerable<CircuitBreakerActivity> QuarantineAndLogActivity(CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage)
        {
            try
            {
                // ToList forces the lazy QuarantineActivity iterator inside the try. Without it,
                // the file moves and restores would run only when the caller enumerated, outside
                // this catch, and a success would be logged before any work was done.
                var quarantinedActivities = QuarantineActivity(circuitBreakerActivity, ndSyncStorage).ToList();
                circuitBreakerLogger.Log(ActionTextHelper.ActivityQuarantinedSuccessfully, circuitBreakerActivity);
                return quarantinedActivities;
            }
            catch (Exception)
            {
                circuitBreakerLogger.Log(ActionTextHelper.ActivityQuarantineFailed, circuitBreakerActivity);
                // The failure is logged and rethrown, so the outer loop stops and this activity is
                // neither removed nor saved.
                throw;
            }
        }

        private IEnumerable<CircuitBreakerActivity> QuarantineActivity(CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage)
        {
            // The activity itself is always the first item yielded, so it is saved even when no
            // children are affected.
            yield return circuitBreakerActivity;

            // Branches are tested in the order deleted, created, updated, renamed. An activity
            // that is both updated and renamed takes the updated branch, which handles the rename
            // inside it.
            if (circuitBreakerActivity.IsDeleted())
            {
                if (circuitBreakerActivity.ActivitySyncItem != null)
                {
                    // A deletion is undone by queueing a recreate from the known sync item.
                    // Without a sync item, a container found by envelope id is queued instead; if
                    // neither exists, nothing is restored.
                    syncItemRestorer.CreateItemOnNextSync(circuitBreakerActivity.ActivitySyncItem, ndSyncStorage);
                }
                else
                {
                    var ndContainer = ndSyncStorage.NdContainers.GetNdContainerByEnvelopeId(circuitBreakerActivity.EnvelopeId, circuitBreakerActivity.UserId, false, false);

                    if (ndContainer != null)
                    {
                        syncItemRestorer.CreateContainerOnNextSync(ndContainer, ndSyncStorage);
                    }
                }
            }
            else if (circuitBreakerActivity.IsCreated())
            {
                MoveToQuarantineFolder(circuitBreakerActivity);

                // A created file needs only the move. A created folder takes its descendants with
                // it, so their pending activities are removed and yielded.
                if (circuitBreakerActivity.IsFile)
                {
                    yield break;
                }

                var childCircuitBreakerActivitiesToRemove = RemoveChildCircuitBreakerActivities(circuitBreakerActivity, ndSyncStorage);
                foreach (var childActivity in childCircuitBreakerActivitiesToRemove)
                {
                    yield return childActivity;
                }
            }
            else if (circuitBreakerActivity.IsUpdated())
            {
                if (circuitBreakerActivity.IsRenamed())
                {
                    // The rename is reverted first and Name is overwritten, so the quarantine name
                    // computed by the move uses the restored name.
                    circuitBreakerActivity.Name = RestoreSyncedName(circuitBreakerActivity, ndSyncStorage);
                }

                MoveToQuarantineFolder(circuitBreakerActivity);
                syncItemRestorer.CreateItemOnNextSync(circuitBreakerActivity.ActivitySyncItem, ndSyncStorage);
            }
            else if (circuitBreakerActivity.IsRenamed())
            {
                var restoredName = RestoreSyncedName(circuitBreakerActivity, ndSyncStorage);

                // A blank result means no sync item or container was found, so nothing was
                // reverted and child paths are left as they are.
                if (!string.IsNullOrWhiteSpace(restoredName))
                {
                    if (circuitBreakerActivity.IsFile)
                    {
                        yield break;
                    }

                    // Only folders have children whose stored paths contain the renamed segment.
                    var childCircuitBreakerActivities = UpdateRenamedFolderChildActivities(circuitBreakerActivity, restoredName, ndSyncStorage);

                    foreach (var childActivity in childCircuitBreakerActivities)
                    {
                        yield return childActivity;
                    }
                }
            }
        }

        private string RestoreSyncedName(CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage)
        {
            // A known sync item is reverted directly, as a folder or a file. Otherwise the name
            // comes from a container looked up by envelope id, and null is returned if there is no
            // id or no container.
            var activitySyncItem = circuitBreakerActivity.ActivitySyncItem;

            if (activitySyncItem != null)
            {
                RestoreActivitySyncItemName(activitySyncItem, ndSyncStorage);
                return activitySyncItem.LocalName;
            }

            var envelopeId = circuitBreakerActivity.EnvelopeId;

            if (string.IsNullOrWhiteSpace(envelopeId))
            {
                return null;
            }

            var ndContainer = ndSyncStorage.NdContainers.GetNdContainerByEnvelopeId(envelopeId, circuitBreakerActivity.UserId, true, false);

            if (ndContainer == null)
            {
                return null;
            }

            syncItemRestorer.RevertFolderName(ndContainer, ndContainer.LocalName, ndSyncStorage);

            return ndContainer.LocalName;
        }

        private void RestoreActivitySyncItemName(SyncItem activitySyncItem,
            INdSyncStorage ndSyncStorage)
        {
            if (activitySyncItem.IsContainer)
            {
                syncItemRestorer.RevertFolderName(activitySyncItem, activitySyncItem.LocalName, ndSyncStorage);
            }
            else
            {
                syncItemRestorer.RevertFileName(activitySyncItem, activitySyncItem.LocalName);
            }
        }

        private IEnumerable<CircuitBreakerActivity> UpdateRenamedFolderChildActivities(
            CircuitBreakerActivity folderRenameActivity, string folderNewName, INdSyncStorage ndSyncStorage)
        {
            var circuitBreakerActivities = circuitBreakerActivitiesAdapter.GetAllChildCircuitBreakerActivities(folderRenameActivity, ndSyncStorage);

            // The folder's new relative path is its parent path plus the restored name. For
            // example, Path "Docs" and restored name "Reports" give "Docs/Reports", using the
            // platform separator.
            var renamedFolderRelativePath = Path.Combine(folderRenameActivity.Path, folderNewName);

            foreach (var circuitBreakerActivity in circuitBreakerActivities)
            {
                // Each child path has the old folder relative path replaced by the new one. The
                // updated activities are yielded so the caller saves them.
                circuitBreakerActivity.Path = pathHelper.UpdateChildPathAfterFolderRenaming(circuitBreakerActivity.Path,
                    folderRenameActivity.RelativePath, renamedFolderRelativePath);
                yield return circuitBreakerActivity;
            }
        }

        private void MoveToQuarantineFolder(CircuitBreakerActivity circuitBreakerActivity)
        {
            var fileSystemFullPath = pathHelper.GetFileSystemFullPath(circuitBreakerActivity.RelativePath);

            var quarantineDestinationPath = GetMoveToQuarantineDestinationPath(circuitBreakerActivity);
            // A blank destination means there is no usable quarantine name, so the item stays
            // where it is and no error is raised.
            if (string.IsNullOrWhiteSpace(quarantineDestinationPath))
            {
                return;
            }

            ndSyncFileSystemOperationHelper.MoveItem(fileSystemFullPath, quarantineDestinationPath, circuitBreakerActivity.IsFile, true);
        }

        private string GetMoveToQuarantineDestinationPath(CircuitBreakerActivity circuitBreakerActivity)
        {
            var activityQuarantineName = GetCircuitBreakerActivityQuarantineName(circuitBreakerActivity);

            if (string.IsNullOrWhiteSpace(activityQuarantineName))
            {
                // A null or whitespace name is passed through unchanged so the caller can skip the
                // move.
                return activityQuarantineName;
            }

            var quarantineFolderPath = quarantineFolderManager.QuarantineFolderFullPath;
            // A unique name is asked for within the quarantine folder, so repeated quarantines of
            // the same name do not collide.
            var quarantineName = ndSyncFileSystemOperationHelper.GetUniqueLocalName(quarantineFolderPath, activityQuarantineName, circuitBreakerActivity.IsFile);
            return Path.Combine(quarantineFolderPath, quarantineName);
        }

        private string GetCircuitBreakerActivityQuarantineName(CircuitBreakerActivity circuitBreakerActivity)
        {
            // Created items keep their own name. Updated items are prefixed with the sync item
            // identifier when one exists, so "42" and "report.docx" give "42-report.docx". All
            // other kinds get null.
            if (circuitBreakerActivity.IsCreated())
            {
                return circuitBreakerActivity.Name;
            }

            if (circuitBreakerActivity.IsUpdated())
            {
                var activitySyncItem = circuitBreakerActivity.ActivitySyncItem;
                // Without a sync item there is no prefix to add, and null prevents the move.
                if (activitySyncItem == null)
                {
                    return null;
                }

                if (!string.IsNullOrWhiteSpace(activitySyncItem.Identifier))
                {
                    return activitySyncItem.Identifier + "-" + circuitBreakerActivity.Name;
                }

                return circuitBreakerActivity.Name;
            }

            return null;
        }

        private IEnumerable<CircuitBreakerActivity> RemoveChildCircuitBreakerActivities(CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage)
        {
            var circuitBreakerActivities = circuitBreakerActivitiesAdapter.GetAllChildCircuitBreakerActivities(circuitBreakerActivity, ndSyncStorage);

            foreach (var childCircuitBreakerActivity in circuitBreakerActivities)
            {
                // Each child activity is removed as it is enumerated, so removal happens only
                // while the caller iterates. QuarantineAndLogActivity's ToList ensures it iterates
                // fully.
                circuitBreakerActivitiesAdapter.RemoveCircuitBreakerActivity(childCircuitBreakerActivity, ndSyncStorage);
                yield return childCircuitBreakerActivity;
            }
        }
    }
}

/*
 * Keeps one persisted CircuitBreakerActivity record per item touched by local push actions,
 * folding repeated actions on the same item into that record, and then saves the changes and
 * raises change notifications. ManageCircuitBreakerActivity first looks for an existing record by
 * sync item, by container or by relative path, using the pre-rename path for renames. It creates a
 * record when none is found, then applies either the deletion rules or the rename and type-merging
 * rules. Every record it touches is collected and passed to the notifier, which saves storage
 * before publishing messages. Separate removal methods delete the record of a synced document or
 * container and notify about it.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerActivitiesManager : ICircuitBreakerActivitiesManager
    {
        private readonly ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter;
        private readonly ICircuitBreakerMetadataProvider circuitBreakerMetadataProvider;
        private readonly ICircuitBreakerActivityChangeNotifier<CircuitBreakerActivity> circuitBreakerActivityChangeNotifier;
        private readonly IPathHelper pathHelper;
        private readonly ICircuitBreakerLogger circuitBreakerLogger;

        public CircuitBreakerActivitiesManager(
            ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter,
            ICircuitBreakerMetadataProvider circuitBreakerMetadataProvider,
            ICircuitBreakerActivityChangeNotifier<CircuitBreakerActivity> circuitBreakerActivityChangeNotifier,
            IPathHelper pathHelper,
            ICircuitBreakerLogger circuitBreakerLogger)
        {
            this.circuitBreakerActivitiesAdapter = circuitBreakerActivitiesAdapter;
            this.circuitBreakerMetadataProvider = circuitBreakerMetadataProvider;
            this.circuitBreakerActivityChangeNotifier = circuitBreakerActivityChangeNotifier;
            this.pathHelper = pathHelper;
            this.circuitBreakerLogger = circuitBreakerLogger;
        }

        public void ManageCircuitBreakerActivity(PushActionBase pushAction, INdSyncStorage ndSyncStorage)
        {
            // This flag only chooses which log message is written at the end.
            var wasCircuitBreakerActivityCreated = false;
            var circuitBreakerActivity = GetCircuitBreakerActivity(pushAction, ndSyncStorage);
            var activityDateTimeUtc = circuitBreakerMetadataProvider.GetActivityDateTimeUtc(pushAction);
            var circuitBreakerActivityType = circuitBreakerMetadataProvider.GetCircuitBreakerActivityType(pushAction);

            if (circuitBreakerActivity == null)
            {
                // The builder may return null, and in that case nothing is added, logged, saved or
                // notified for this push action.
                circuitBreakerActivity = CircuitBreakerActivitiesBuilder.Create<CircuitBreakerActivity>(pushAction, activityDateTimeUtc, circuitBreakerActivityType);

                if (circuitBreakerActivity == null)
                {
                    return;
                }

                circuitBreakerActivitiesAdapter.AddCircuitBreakerActivity(circuitBreakerActivity, ndSyncStorage);
                wasCircuitBreakerActivityCreated = true;
            }

            var modifiedCircuitBreakerActivities = new List<CircuitBreakerActivity>();

            if (circuitBreakerActivityType == CircuitBreakerActivityType.Delete)
            {
                // Deletion is handled separately because it can remove this record and, for
                // folders, all of its child records, and every one of them must reach the
                // notifier.
                modifiedCircuitBreakerActivities.AddRange(ProcessDeletionCircuitBreakerActivity(circuitBreakerActivity, activityDateTimeUtc, ndSyncStorage));
            }
            else
            {
                modifiedCircuitBreakerActivities.Add(circuitBreakerActivity);

                if (pushAction.IsRename())
                {
                    // A rename moves this record and rewrites its children's paths; the children
                    // are added so they are saved and notified together with the parent.
                    modifiedCircuitBreakerActivities.AddRange(ProcessRenameCircuitBreakerActivity(circuitBreakerActivity, pushAction.ItemRelativePath, ndSyncStorage));
                }

                // A record whose Type is exactly Create keeps that value. Any other record ORs the
                // new action type into its flags and moves its occurrence date forward if the new
                // time is later. For a freshly built record, ORing in the same type it was built
                // with leaves the flags unchanged.
                if (circuitBreakerActivity.Type != CircuitBreakerActivityType.Create)
                {
                    circuitBreakerActivity.Type |= circuitBreakerActivityType;
                    circuitBreakerActivity.UpdateOccurrenceDateIfGreater(activityDateTimeUtc);
                }
            }

            // The log entry is written before storage is saved, so it is recorded even if the save
            // fails.
            LogCircuitBreakerActivity(circuitBreakerActivity, circuitBreakerActivityType, wasCircuitBreakerActivityCreated);
            circuitBreakerActivityChangeNotifier.SaveAndNotifyAboutModifiedActivities(modifiedCircuitBreakerActivities, ndSyncStorage);
        }

        private void LogCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity, CircuitBreakerActivityType activityType, bool isNewActivity)
        {
            if (isNewActivity)
            {
                circuitBreakerLogger.Log(ActionTextHelper.CircuitBreakerNewActivityDetected, circuitBreakerActivity);
            }
            else
            {
                circuitBreakerLogger.Log(string.Format(ActionTextHelper.CircuitBreakerActivityChangeDetectedFormat, activityType), circuitBreakerActivity);
            }
        }

        /// <summary>
        /// The lookup order is the sync item first, then the container, and finally the relative
        /// path together with the user id. The path lookup also runs when a sync item or container
        /// is present but no record was found for it.
        /// </summary>
        private CircuitBreakerActivity GetCircuitBreakerActivity(PushActionBase pushAction, INdSyncStorage ndSyncStorage)
        {
            CircuitBreakerActivity circuitBreakerActivity = null;

            if (pushAction.ItemSyncInfo != null)
            {
                circuitBreakerActivity = circuitBreakerActivitiesAdapter.GetCircuitBreakerActivity(pushAction.ItemSyncInfo, ndSyncStorage);
            }
            else if (pushAction.ItemNdContainer != null)
            {
                circuitBreakerActivity = circuitBreakerActivitiesAdapter.GetCircuitBreakerActivity(pushAction.ItemNdContainer, ndSyncStorage);
            }

            return circuitBreakerActivity
                   ?? circuitBreakerActivitiesAdapter.GetCircuitBreakerActivity(GetActivityRelativePathToSearchInDb(pushAction), pushAction.UserId, ndSyncStorage);
        }

        private string GetActivityRelativePathToSearchInDb(PushActionBase pushAction)
        {
            // For a rename, the stored record still carries the old location. The previous path is
            // therefore rebuilt from the new relative path and ItemPreviousName so that the record
            // can be found.
            if (!pushAction.IsRename())
            {
                return pushAction.ItemRelativePath;
            }

            return pathHelper.GetRenamedItemPreviousPath(pushAction.ItemRelativePath, pushAction.ItemPreviousName);
        }

        private IEnumerable<CircuitBreakerActivity> ProcessDeletionCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity, DateTime activityDateTimeUtc, INdSyncStorage ndSyncStorage)
        {
            // A record of type Create that is then deleted is removed from storage instead of
            // being flagged. Any other record gets the Delete flag and a possibly later occurrence
            // date.
            if (circuitBreakerActivity.Type == CircuitBreakerActivityType.Create)
            {
                circuitBreakerActivitiesAdapter.RemoveCircuitBreakerActivity(circuitBreakerActivity, ndSyncStorage);
            }
            else
            {
                circuitBreakerActivity.Type |= CircuitBreakerActivityType.Delete;
                circuitBreakerActivity.UpdateOccurrenceDateIfGreater(activityDateTimeUtc);
            }

            var allModifiedCircuitBreakerActivitiesInFolderAction = new List<CircuitBreakerActivity> { circuitBreakerActivity };

            // A file has no child records, so the list returned here holds only this record.
            if (circuitBreakerActivity.IsFile)
            {
                return allModifiedCircuitBreakerActivitiesInFolderAction;
            }

            // Child records of a deleted folder are always removed, whatever their own type.
            // Returning them lets the notifier report each one as removed through IsDeleted.
            foreach (var childCircuitBreakerActivity in circuitBreakerActivitiesAdapter.GetAllChildCircuitBreakerActivities(circuitBreakerActivity, ndSyncStorage))
            {
                circuitBreakerActivitiesAdapter.RemoveCircuitBreakerActivity(childCircuitBreakerActivity, ndSyncStorage);
                allModifiedCircuitBreakerActivitiesInFolderAction.Add(childCircuitBreakerActivity);
            }

            return allModifiedCircuitBreakerActivitiesInFolderAction;
        }

        private IEnumerable<CircuitBreakerActivity> ProcessRenameCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity, string activityRenamedRelativePath, INdSyncStorage ndSyncStorage)
        {
            // The children are fetched before this record's Path and Name are overwritten below.
            var allChildCircuitBreakerActivities = circuitBreakerActivitiesAdapter.GetAllChildCircuitBreakerActivities(circuitBreakerActivity, ndSyncStorage);
            // The old folder path is captured before it changes. For example, with Path "A" and
            // Name "B" renamed to "A\C", the old path is "A\B", the record becomes Path "A" and
            // Name "C", and each child path is rewritten using "A\B" as the old prefix and "A\C"
            // as the new one.
            var renamedDirectoryOldRelativePath = Path.Combine(circuitBreakerActivity.Path, circuitBreakerActivity.Name);

            circuitBreakerActivity.Path = Path.GetDirectoryName(activityRenamedRelativePath);

            // PreviousName is set only for records not typed Create. Repeated renames overwrite it
            // with the name the record held just before the latest rename.
            if (circuitBreakerActivity.Type != CircuitBreakerActivityType.Create)
            {
                circuitBreakerActivity.PreviousName = circuitBreakerActivity.Name;
            }

            circuitBreakerActivity.Name = Path.GetFileName(activityRenamedRelativePath);

            foreach (var childCircuitBreakerActivity in allChildCircuitBreakerActivities)
            {
                childCircuitBreakerActivity.Path = pathHelper.UpdateChildPathAfterFolderRenaming(childCircuitBreakerActivity.Path, renamedDirectoryOldRelativePath,
                    activityRenamedRelativePath);
            }

            // Only the children are returned, because the caller has already added the renamed
            // record itself to its list.
            return allChildCircuitBreakerActivities;
        }

        public void ProcessSyncedDocumentRemoval(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            // Activity for synced item cannot be created by user and thus we don't have to normalize mapping to relative path.
            CircuitBreakerActivity DbSearchMethod()
            {
                return circuitBreakerActivitiesAdapter.GetCircuitBreakerActivity(documentSyncItem, ndSyncStorage);
            }
            // The local function defers the lookup so that GetAndRemoveActivity can share one
            // remove, save and notify sequence with container removal.
            GetAndRemoveActivity(DbSearchMethod, ndSyncStorage);
        }

        /// <summary>
        /// Unlike the push path, this saves immediately, notifies with isRemoved set to true and
        /// writes no log entry. A missing record is silently ignored.
        /// </summary>
        private void GetAndRemoveActivity(Func<CircuitBreakerActivity> getCircuitBreakerActivityFunc, INdSyncStorage ndSyncStorage)
        {
            var circuitBreakerActivity = getCircuitBreakerActivityFunc.Invoke();

            if (circuitBreakerActivity == null)
            {
                return;
            }

            circuitBreakerActivitiesAdapter.RemoveCircuitBreakerActivity(circuitBreakerActivity, ndSyncStorage);
            ndSyncStorage.SaveChanges();
            circuitBreakerActivityChangeNotifier.NotifyAboutModifiedActivity(circuitBreakerActivity, true);
        }

        public void ProcessNdContainerRemoval(NdContainer ndContainer, INdSyncStorage ndSyncStorage)
        {
            // Activity for container cannot be created by user and thus we don't have to normalize mapping to relative path.
            CircuitBreakerActivity DbSearchMethod()
            {
                return circuitBreakerActivitiesAdapter.GetCircuitBreakerActivity(ndContainer, ndSyncStorage);
            }
            GetAndRemoveActivity(DbSearchMethod, ndSyncStorage);
        }
    }
}

/*
 * Decides whether a push action counts as a suspicious file activity, keeps a per-user record of
 * such activities in the sync storage, and asks the circuit breaker analyzer whether enough of
 * them fall within the configured rolling window. An action is suspicious only if its path has a
 * synchronized tracked sync item and it is an update, rename, create or delete of a file.
 * ManageSuspiciousActivity works on one action at a time: it merges or creates the activity,
 * prunes stale records and persists the result unless the breaker trips.
 * CheckIfCircuitBreakerShouldBeTriggered checks a whole batch in memory without saving. The count
 * and time-frame criteria are read from settings under a write lock and read back under a read
 * lock.
 */
using ZentaNor.SyncClient.Common.DAL;
using static ZentaNor.SyncClient.Common.DAL.DbSetExtensions.SyncItemsDbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using SyncItem = ZentaNor.SyncClient.Common.DAL.Models.SyncItem;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class SuspiciousActivitiesManager : ISuspiciousActivitiesManager
    {
        private readonly ISuspiciousActivitiesAdapter suspiciousActivitiesAdapter;
        private readonly ICircuitBreakerMetadataProvider circuitBreakerMetadataProvider;
        private readonly ICircuitBreakerAnalyzer circuitBreakerAnalyzer;
        private readonly ICircuitBreakerSettingsAdapter circuitBreakerSettingsAdapter;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly ICircuitBreakerActivityChangeNotifier<CircuitBreakerSuspiciousActivity> suspiciousActivityChangeNotifier;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly ICircuitBreakerLogger circuitBreakerLogger;
        /// <summary>
        /// Guards the two criterion fields so a reload cannot be seen half applied; NoRecursion
        /// means the lock cannot be re-entered on the same thread.
        /// </summary>
        private readonly ReaderWriterLockSlim readerWriterLock;

        /// <summary>
        /// Backing fields are written only through the private setters inside
        /// ReloadCircuitBreakerCriteria's write lock and read only through the locked getters.
        /// </summary>
        private int circuitBreakerNumberOfActivitiesCriterion;
        private TimeSpan circuitBreakerTimeFrameCriterion;

        /// <summary>
        /// Action types outside this set are never suspicious, whatever the item is.
        /// </summary>
        private readonly PushActionType[] suspiciousActivityTypes = new[]
        {
            PushActionType.Update,
            PushActionType.Rename,
            PushActionType.Create,
            PushActionType.Delete
        };

        public SuspiciousActivitiesManager(
            ISuspiciousActivitiesAdapter suspiciousActivitiesAdapter,
            ICircuitBreakerMetadataProvider circuitBreakerMetadataProvider,
            ICircuitBreakerSettingsAdapter circuitBreakerSettingsAdapter,
            ICircuitBreakerAnalyzer circuitBreakerAnalyzer,
            INdSyncStorageProvider ndSyncStorageProvider,
            ICircuitBreakerActivityChangeNotifier<CircuitBreakerSuspiciousActivity> suspiciousActivityChangeNotifier,
            IEnvironmentHelper environmentHelper,
            ICircuitBreakerLogger circuitBreakerLogger)
        {
            this.suspiciousActivitiesAdapter = suspiciousActivitiesAdapter;
            this.circuitBreakerMetadataProvider = circuitBreakerMetadataProvider;
            this.circuitBreakerSettingsAdapter = circuitBreakerSettingsAdapter;
            this.circuitBreakerAnalyzer = circuitBreakerAnalyzer;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.suspiciousActivityChangeNotifier = suspiciousActivityChangeNotifier;
            this.environmentHelper = environmentHelper;
            this.circuitBreakerLogger = circuitBreakerLogger;
            readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

            // Loads the criteria up front so the properties hold real values before the first
            // check.
            ReloadCircuitBreakerCriteria();
        }

        /// <summary>
        /// The getter takes the read lock; the setter takes none and relies on its caller holding
        /// the write lock.
        /// </summary>
        private int CircuitBreakerNumberOfActivitiesCriterion
        {
            get
            {
                using (readerWriterLock.GetReadLock())
                {
                    return circuitBreakerNumberOfActivitiesCriterion;
                }
            }
            set { circuitBreakerNumberOfActivitiesCriterion = value; }
        }

        private TimeSpan CircuitBreakerTimeFrameCriterion
        {
            get
            {
                using (readerWriterLock.GetReadLock())
                {
                    return circuitBreakerTimeFrameCriterion;
                }
            }
            set { circuitBreakerTimeFrameCriterion = value; }
        }

        /// <summary>
        /// Opens a storage to look up the item's sync state before the cheap type checks, so every
        /// call costs one sync-items query.
        /// </summary>
        public bool CheckIfSuspiciousActivity(PushActionBase pushAction)
        {
            if (!IsItemSynchronized(pushAction.ItemRelativePath, pushAction.UserId))
            {
                return false;
            }

            // A non-null ItemSyncInfo is what counts as "tracked" for this overload.
            return CheckIfSuspiciousActivityType(
                pushAction.Type,
                pushAction.IsItemFile,
                pushAction.ItemRelativePath,
                pushAction.ItemSyncInfo != null);
        }

        /// <summary>
        /// Shared by both the PushActionBase and PushActionInfo paths, which differ only in how
        /// they work out isItemTracked.
        /// </summary>
        private bool CheckIfSuspiciousActivityType(
            PushActionType pushActionType,
            bool isItemFile,
            string itemRelativePath,
            bool isItemTracked)
        {
            if (!suspiciousActivityTypes.Contains(pushActionType))
            {
                return false;
            }

            // Folder actions are ignored; only files are counted.
            if (!isItemFile)
            {
                return false;
            }

            if (pushActionType == PushActionType.Create || pushActionType == PushActionType.Move)
            {
                // Newly created file could not be updated or deleted before the synchronization.
                // The sync item does not exist yet. This check allows us to prevent `sync item not found` errors.
                return true;
            }

            // Update, Rename and Delete need an existing tracked item and are not counted for .eml
            // files: an update on a tracked "a.docx" returns true, on a tracked "b.eml" false.
            return isItemTracked && !environmentHelper.CheckIfFileHasEmlExtension(itemRelativePath);
        }

        /// <summary>
        /// Callers must check CheckIfSuspiciousActivity first; the out flag is true only when this
        /// action makes the count criterion pass, and in that case nothing is saved here.
        /// </summary>
        public void ManageSuspiciousActivity(
            PushActionBase pushAction,
            INdSyncStorage ndSyncStorage,
            out bool shouldCircuitBreakerBeTriggered)
        {
            shouldCircuitBreakerBeTriggered = false;
            DateTime activityDateTimeUtc = circuitBreakerMetadataProvider.GetActivityDateTimeUtc(pushAction);

            CircuitBreakerSuspiciousActivity pushActionSuspiciousActivity =
                GetPushActionSuspiciousActivity(pushAction, ndSyncStorage);

            CircuitBreakerActivityType circuitBreakerActivityType =
                circuitBreakerMetadataProvider.GetCircuitBreakerActivityType(pushAction);

            bool isNewActivity = false;

            // No stored activity (always the case for Create) means a fresh one is built from the
            // action.
            if (pushActionSuspiciousActivity == null)
            {
                pushActionSuspiciousActivity =
                    CircuitBreakerActivitiesBuilder.Create<CircuitBreakerSuspiciousActivity>(
                        pushAction,
                        activityDateTimeUtc,
                        circuitBreakerActivityType);

                // If the builder cannot produce an activity, nothing is pruned, analysed or saved,
                // and the flag stays false.
                if (pushActionSuspiciousActivity == null)
                {
                    return;
                }

                isNewActivity = true;
            }

            // Pruning is anchored to the activity's occurrence date as it stands now, before any
            // update below; with a 10-minute window and an anchor of 12:30, a stored activity at
            // 12:15 is removed and one at 12:25 is kept.
            DeleteSuspiciousActivitiesBeyondTimeFrame(
                pushActionSuspiciousActivity.OccurrenceDateTimeUtc,
                pushActionSuspiciousActivity.UserId,
                CircuitBreakerTimeFrameCriterion,
                ndSyncStorage);

            // A reused activity accumulates flags, so an update then a delete of the same file
            // leaves both bits set on one record rather than two records.
            if (!isNewActivity)
            {
                pushActionSuspiciousActivity.Type |= circuitBreakerActivityType;
                // The date only moves forward, so a late-arriving older event does not pull the
                // activity back in time.
                pushActionSuspiciousActivity.UpdateOccurrenceDateIfGreater(activityDateTimeUtc);
                pushActionSuspiciousActivity.Name = Path.GetFileName(pushAction.ItemRelativePath);

                if (pushAction.IsRename())
                {
                    pushActionSuspiciousActivity.PreviousName = pushAction.ItemPreviousName;
                }
            }

            // Renames are recorded and merged but never evaluated against the criterion.
            if (CheckIfCouldTriggerCircuitBreaker(pushAction.Type))
            {
                ICollection<CircuitBreakerSuspiciousActivity> suspiciousActivitiesWithinTimeFrame =
                    GetSuspiciousActivitiesWithinTimeFrame(pushActionSuspiciousActivity, ndSyncStorage);

                // Only the count is passed here; the time frame is already enforced by the pruning
                // step above.
                if (circuitBreakerAnalyzer.CheckIfCircuitBreakerCriteriaMet(
                    suspiciousActivitiesWithinTimeFrame,
                    CircuitBreakerNumberOfActivitiesCriterion))
                {
                    // Because of the issue with the context saving order, the activities and sync items are going to be
                    // saved after the circuit breaker has been triggered
                    // This line allows our suspicious activity entity not to be included while the save operation is executed.
                    ndSyncStorage.Entry(pushActionSuspiciousActivity).State = System.Data.Entity.EntityState.Unchanged;
                    shouldCircuitBreakerBeTriggered = true;

                    circuitBreakerLogger.Log(ActionTextHelper.ActivitiesThatTriggerCircuitBreaker, suspiciousActivitiesWithinTimeFrame);
                    return;
                }
            }

            // A new activity is added through the adapter; an existing one is already tracked, so
            // saving the context persists the merged changes.
            if (isNewActivity)
            {
                suspiciousActivitiesAdapter.AddSuspiciousActivity(pushActionSuspiciousActivity, ndSyncStorage);
            }
            else
            {
                ndSyncStorage.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the stored activity linked to the action's sync item, or null when there is
        /// none.
        /// </summary>
        private CircuitBreakerSuspiciousActivity GetPushActionSuspiciousActivity(PushActionBase pushAction, INdSyncStorage ndSyncStorage)
        {
            // A created file has no stored activity to reuse.
            if (pushAction.Type == PushActionType.Create)
            {
                return null;
            }

            return suspiciousActivitiesAdapter.GetSuspiciousActivity(pushAction.ItemSyncInfo, ndSyncStorage);
        }

        /// <summary>
        /// Only renames are excluded from triggering.
        /// </summary>
        private bool CheckIfCouldTriggerCircuitBreaker(PushActionType pushActionType)
        {
            return pushActionType != PushActionType.Rename;
        }

        /// <summary>
        /// Returns the user's stored activities with the current one merged in, so the analyzer
        /// counts it exactly once.
        /// </summary>
        private ICollection<CircuitBreakerSuspiciousActivity> GetSuspiciousActivitiesWithinTimeFrame(
            CircuitBreakerSuspiciousActivity currentSuspiciousActivity,
            INdSyncStorage ndSyncStorage)
        {
            List<CircuitBreakerSuspiciousActivity> suspiciousActivities = suspiciousActivitiesAdapter
                .GetSuspiciousActivities(currentSuspiciousActivity.UserId, ndSyncStorage)
                .ToList();

            ExtendWithCurrentSuspiciousActivity(suspiciousActivities, currentSuspiciousActivity);

            return suspiciousActivities;
        }

        /// <summary>
        /// Matching is by UniqueIdentifier, so an action that already has a stored record updates
        /// that record in the list instead of adding a second entry.
        /// </summary>
        private void ExtendWithCurrentSuspiciousActivity(
            ICollection<CircuitBreakerSuspiciousActivity> suspiciousActivities,
            CircuitBreakerSuspiciousActivity currentSuspiciousActivity)
        {
            CircuitBreakerSuspiciousActivity existingSuspiciousActivity = suspiciousActivities
                .FirstOrDefault(a => a.UniqueIdentifier == currentSuspiciousActivity.UniqueIdentifier);

            // Not stored yet (a new activity): the list grows by one.
            if (existingSuspiciousActivity == null)
            {
                suspiciousActivities.Add(currentSuspiciousActivity);
                return;
            }

            // The "PushActionProcessing" event could be fired a few times in a row.
            // Each time the activity's occurrence date is accordingly updated.
            // That is why we extend the list with the tracked database entity.
            existingSuspiciousActivity.OccurrenceDateTimeUtc = currentSuspiciousActivity.OccurrenceDateTimeUtc;

            // An item could be moved several times inside the folder structure.
            // That is why we extend the list with the tracked database entity.
            existingSuspiciousActivity.Type |= currentSuspiciousActivity.Type;
        }

        /// <summary>
        /// Removes every activity of the user whose occurrence is more than the window earlier than
        /// the anchor; activities dated after the anchor give a negative difference and are kept.
        /// </summary>
        private void DeleteSuspiciousActivitiesBeyondTimeFrame(
            DateTime latestActivityDateTimeUtc,
            string userId,
            TimeSpan suspiciousActivitiesRollingTimeFrame,
            INdSyncStorage ndSyncStorage)
        {
            // The filter runs over the adapter's result and is handed on as a lazy sequence; the
            // adapter decides when it is enumerated.
            IEnumerable<CircuitBreakerSuspiciousActivity> suspiciousActivitiesToDelete = suspiciousActivitiesAdapter
                .GetSuspiciousActivities(userId, ndSyncStorage)
                .Where(suspiciousActivity =>
                    !CheckIfActivityDatesAreWithinRollingTimeFrame(
                        suspiciousActivity.OccurrenceDateTimeUtc,
                        latestActivityDateTimeUtc,
                        suspiciousActivitiesRollingTimeFrame));

            suspiciousActivitiesAdapter.RemoveSuspiciousActivities(suspiciousActivitiesToDelete, ndSyncStorage);
        }

        private bool CheckIfActivityDatesAreWithinRollingTimeFrame(
            DateTime formerActivityDateTimeUtc,
            DateTime latterActivityDateTimeUtc,
            TimeSpan suspiciousActivitiesRollingTimeFrame)
        {
            // Inclusive bound: a difference exactly equal to the window is still inside it.
            return (latterActivityDateTimeUtc - formerActivityDateTimeUtc) <=
                   suspiciousActivitiesRollingTimeFrame;
        }

        /// <summary>
        /// Records the outcome of an already executed push action on its suspicious activity and,
        /// for creations, links the activity to the newly created sync item before one SaveChanges.
        /// </summary>
        public void ProcessPushActionResult(
            PushActionBase pushAction,
            PushActionResult pushActionResult,
            INdSyncStorage ndSyncStorage)
        {
            // Skips non-suspicious actions, renames and actions without sync info before any
            // activity lookup.
            if (!CheckIfSyncStatusShouldBeUpdated(pushAction))
            {
                return;
            }

            // A null status means this result does not map to a circuit breaker status and nothing
            // is changed.
            CircuitBreakerSyncStatus? suspiciousActivitySyncStatus = 
                circuitBreakerMetadataProvider.GetCircuitBreakerSyncStatus(pushActionResult);

            if (!suspiciousActivitySyncStatus.HasValue)
            {
                return;
            }

            // Fails when no matching activity can be updated, in which case nothing is saved.
            if (!suspiciousActivitiesAdapter.TrySetSuspiciousActivitySyncStatus(
                    pushAction,
                    suspiciousActivitySyncStatus.Value,
                    ndSyncStorage,
                    out CircuitBreakerSuspiciousActivity activity))
            {
                return;
            }

            // A Create action's activity was built before the sync item existed, so its envelope,
            // parent container and identifier are copied in now.
            if (CheckIfCreationPushActionWithItemSyncInfo(pushAction))
            {
                UpdateActivityWithSyncItemInfo(activity, pushAction.ItemSyncInfo);
            }

            ndSyncStorage.SaveChanges();
        }

        private bool CheckIfSyncStatusShouldBeUpdated(PushActionBase pushAction)
        {
            // This check reduces the number of database calls for the purpose of the optimization of performance.
            if (!CheckIfSuspiciousActivity(pushAction))
            {
                return false;
            }

            if (pushAction.Type == PushActionType.Rename)
            {
                return false;
            }

            // Even a suspicious Create is skipped while it has no sync info, since there is no
            // item to tie the status to.
            return pushAction.ItemSyncInfo != null;
        }

        private bool CheckIfCreationPushActionWithItemSyncInfo(PushActionBase pushAction)
        {
            return pushAction.Type == PushActionType.Create && pushAction.ItemSyncInfo != null;
        }

        /// <summary>
        /// Copies the identifiers and sets the navigation property so later lookups by sync item
        /// find this activity.
        /// </summary>
        private void UpdateActivityWithSyncItemInfo(CircuitBreakerSuspiciousActivity suspiciousActivity, SyncItem activitySyncItem)
        {
            suspiciousActivity.EnvelopeId = activitySyncItem.EnvelopeId;
            suspiciousActivity.ParentContainerId = activitySyncItem.ParentContainerEnvelopeId;
            suspiciousActivity.SyncItemIdentifier = activitySyncItem.Identifier;
            suspiciousActivity.ActivitySyncItem = activitySyncItem;
        }

        /// <summary>
        /// Read-only batch check: stored activities of the first action's user are combined with
        /// activities built from the suspicious actions in the batch, and nothing is written back.
        /// </summary>
        public bool CheckIfCircuitBreakerShouldBeTriggered(
            IEnumerable<PushActionInfo> pushActionInfos)
        {
            // Materialised once because the sequence is enumerated both for filtering and for
            // reading the first user id.
            pushActionInfos = pushActionInfos.ToList();

            // Each filter call opens its own storage through IsItemSynchronized, so a batch of n
            // actions costs n sync-items queries.
            List<PushActionInfo> suspiciousPushActionInfos = pushActionInfos
                .Where(CheckIfSuspiciousActivity)
                .ToList();

            if (!suspiciousPushActionInfos.Any())
            {
                return false;
            }

            // Lazy; the builder runs only when the Concat below is materialised, and null results
            // are dropped.
            IEnumerable<CircuitBreakerSuspiciousActivity> currentSuspiciousActivities = suspiciousPushActionInfos
                .Select(CreateSuspiciousActivity)
                .Where(activity => activity != null);

            // The user id comes from the first action in the whole batch, not from the filtered
            // list, so the batch is assumed to belong to one user.
            string userId = pushActionInfos.First().UserId;

            // Unlike ManageSuspiciousActivity, no merge by UniqueIdentifier happens here, so an
            // action whose item already has a stored activity is counted in both parts.
            List<CircuitBreakerSuspiciousActivity> suspiciousActivitiesWithinTimeFrame = GetSuspiciousActivities(userId)
                .Concat(currentSuspiciousActivities)
                .ToList();

            // The time frame is passed to the analyzer because this path does not prune stored
            // activities first.
            bool shouldCircuitBreakerBeTriggered = circuitBreakerAnalyzer.CheckIfCircuitBreakerCriteriaMet(
                    suspiciousActivitiesWithinTimeFrame,
                    CircuitBreakerNumberOfActivitiesCriterion,
                    CircuitBreakerTimeFrameCriterion);

            if (shouldCircuitBreakerBeTriggered)
            {
                circuitBreakerLogger.Log(ActionTextHelper.ActivitiesThatTriggerCircuitBreaker, suspiciousActivitiesWithinTimeFrame);
            }

            return shouldCircuitBreakerBeTriggered;
        }

        /// <summary>
        /// For PushActionInfo, "tracked" means the info carries a non-blank envelope id.
        /// </summary>
        private bool CheckIfSuspiciousActivity(PushActionInfo pushActionInfo)
        {
            // This check allows us to reduce the number of loaded sync items for the performance optimization purposes.
            if (!IsItemSynchronized(pushActionInfo.ItemRelativePath, pushActionInfo.UserId))
            {
                return false;
            }

            return CheckIfSuspiciousActivityType(
                pushActionInfo.ActionType,
                pushActionInfo.IsItemFile,
                pushActionInfo.ItemRelativePath,
                !string.IsNullOrWhiteSpace(pushActionInfo.ItemEnvelopeId));
        }

        /// <summary>
        /// Date and activity type come from the metadata provider just as in the single-action
        /// path; the builder may return null.
        /// </summary>
        private CircuitBreakerSuspiciousActivity CreateSuspiciousActivity(PushActionInfo pushActionInfo)
        {
            DateTime activityDateTimeUtc = circuitBreakerMetadataProvider.GetActivityDateTimeUtc(pushActionInfo);

            CircuitBreakerActivityType circuitBreakerActivityType =
                circuitBreakerMetadataProvider.GetCircuitBreakerActivityType(pushActionInfo);

            return CircuitBreakerActivitiesBuilder.Create<CircuitBreakerSuspiciousActivity>(
                pushActionInfo,
                activityDateTimeUtc,
                circuitBreakerActivityType);
        }

        /// <summary>
        /// A blank user id returns an empty sequence without opening a storage.
        /// </summary>
        private IEnumerable<CircuitBreakerSuspiciousActivity> GetSuspiciousActivities(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                return Enumerable.Empty<CircuitBreakerSuspiciousActivity>();
            }

            // Uses a short-lived storage of its own because the batch check has no caller-supplied
            // context.
            using (INdSyncStorage storage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return suspiciousActivitiesAdapter.GetSuspiciousActivities(userId, storage);
            }
        }

        /// <summary>
        /// Marks the activity of a removed document as deleted on the web or as unsynced, saves,
        /// and notifies listeners of the change.
        /// </summary>
        public void ProcessSyncedDocumentRemoval(
            DAL.Models.SyncItem documentSyncItem,
            bool isDocumentDeletedOnWeb,
            INdSyncStorage ndSyncStorage)
        {
            CircuitBreakerSuspiciousActivity suspiciousActivity = suspiciousActivitiesAdapter.GetSuspiciousActivity(documentSyncItem, ndSyncStorage);

            if (suspiciousActivity == null)
            {
                return;
            }

            // The removal flag is OR-ed in, so earlier flags such as Update stay set alongside
            // Delete or Unsync.
            CircuitBreakerActivityType removalActivityType = isDocumentDeletedOnWeb
                ? CircuitBreakerActivityType.Delete
                : CircuitBreakerActivityType.Unsync;

            suspiciousActivity.Type |= removalActivityType;
            // Saved before notifying, so listeners see the persisted state.
            ndSyncStorage.SaveChanges();

            suspiciousActivityChangeNotifier.NotifyAboutModifiedActivity(suspiciousActivity, false);
        }

        /// <summary>
        /// Public so the criteria can be re-read after construction; readers block for the whole
        /// reload and see either the old pair or the new pair, never one of each.
        /// </summary>
        public void ReloadCircuitBreakerCriteria()
        {
            using (readerWriterLock.GetWriteLock())
            {
                CircuitBreakerNumberOfActivitiesCriterion = circuitBreakerSettingsAdapter.GetCircuitBreakerActivitiesNumber();
                // The setting is a number of minutes: a value of 5 gives a window of 00:05:00.
                CircuitBreakerTimeFrameCriterion = TimeSpan.FromMinutes(circuitBreakerSettingsAdapter.GetCircuitBreakerMinutesNumber());
            }
        }

        /// <summary>
        /// True only if at least one tracked sync item at the path for this user is synchronized;
        /// no matching item gives false.
        /// </summary>
        private bool IsItemSynchronized(string itemRelativePath, string userId)
        {
            // Opens and disposes a storage of its own on every call, independent of any context
            // the caller holds.
            using (INdSyncStorage ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                if (ndSyncStorage.SyncItems.GetTrackedItemsByPath(itemRelativePath, userId).Any(k => k.IsSynchronized))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

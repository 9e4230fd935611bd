/*
 * Resolves the logged-in user's pending circuit-breaker activities in one of three ways: approving
 * them, quarantining them, or resetting the breaker. Approval and quarantine both start in
 * GetCircuitBreakerActivities, which opens a storage handle and passes ownership of it to the
 * caller, who must dispose it even when nothing matched. Approval also approves the pending folder
 * creations above each approved creation. It then turns the activities into push actions, removes
 * the activities from storage, logs, notifies and enqueues the pushes. Quarantine first drops
 * creations nested under a folder creation in the same batch, then hands the rest to the
 * quarantine manager and saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerResolver : ICircuitBreakerResolver
    {
        private readonly IUserAdapter userAdapter;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;

        private readonly ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter;
        private readonly ISuspiciousActivitiesAdapter suspiciousActivitiesAdapter;
        private readonly ICircuitBreakerStateManager circuitBreakerStateManager;
        private readonly ICircuitBreakerActivityChangeNotifier<CircuitBreakerActivity> circuitBreakerActivityChangeNotifier;
        private readonly IPushSynchronizer pushSynchronizer;
        private readonly IQuarantineManager quarantineManager;
        private readonly ICircuitBreakerLogger circuitBreakerLogger;

        /// <summary>
        /// Minutes, turned into a TimeSpan in ResetCircuitBreakerState, so the breaker stays
        /// disabled for an hour after each reset.
        /// </summary>
        private const int SuspendTrackingPeriod = 60;

        public CircuitBreakerResolver(
            IUserAdapter userAdapter,
            INdSyncStorageProvider ndSyncStorageProvider,
            ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter,
            ISuspiciousActivitiesAdapter suspiciousActivitiesAdapter,
            ICircuitBreakerStateManager circuitBreakerStateManager,
            ICircuitBreakerActivityChangeNotifier<CircuitBreakerActivity> circuitBreakerActivityChangeNotifier,
            IPushSynchronizer pushSynchronizer,
            IQuarantineManager quarantineManager,
            ICircuitBreakerLogger circuitBreakerLogger)
        {
            this.userAdapter = userAdapter;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.circuitBreakerActivitiesAdapter = circuitBreakerActivitiesAdapter;
            this.suspiciousActivitiesAdapter = suspiciousActivitiesAdapter;
            this.circuitBreakerStateManager = circuitBreakerStateManager;
            this.circuitBreakerActivityChangeNotifier = circuitBreakerActivityChangeNotifier;
            this.pushSynchronizer = pushSynchronizer;
            this.quarantineManager = quarantineManager;
            this.circuitBreakerLogger = circuitBreakerLogger;
        }

        public void ApproveCircuitBreakerActivities(IEnumerable<Guid> approvedCircuitBreakerActivitiesIds)
        {
            List<CircuitBreakerActivity> userCircuitBreakerActivities;
            var approvedCircuitBreakerActivities = GetCircuitBreakerActivities(approvedCircuitBreakerActivitiesIds, out userCircuitBreakerActivities, out var ndSyncStorage);
            // No ids, no logged-in user and no stored match all land here; the null-conditional
            // dispose covers the first two cases, where storage was never opened.
            if (!approvedCircuitBreakerActivities.Any())
            {
                ndSyncStorage?.Dispose();
                return;
            }

            using (ndSyncStorage)
            {
                // Only creations pull in parents, because a folder's creation has to be approved
                // along with anything created inside it.
                var createdActivities = approvedCircuitBreakerActivities.Where(activity => activity.IsCreated()).ToList();
                if (createdActivities.Any())
                {
                    // The returned sequence is lazy and is only walked by AddRange, while the
                    // storage handle is still open.
                    var folderCreationActivitiesToApprove = GetFolderCreationActivitiesToApprove(createdActivities, userCircuitBreakerActivities);

                    approvedCircuitBreakerActivities.AddRange(folderCreationActivitiesToApprove);
                }

                // Sorting by path length puts folders before their contents. For example, "A"
                // (length 1) is enqueued before "A\b.txt" (length 7). OrderBy is stable, so equal
                // lengths keep their activity order.
                var approvedPushActionInfos = approvedCircuitBreakerActivities
                    .SelectMany(CreateApprovedPushActions)
                    .Distinct()
                    .OrderBy(pushActionInfo => pushActionInfo.ItemRelativePath.Length)
                    .ToList();

                // Activities are deleted and saved before anything is logged, notified or
                // enqueued, so later steps only run once removal has succeeded.
                RemoveApprovedCircuitBreakerActivities(approvedCircuitBreakerActivities, ndSyncStorage);

                circuitBreakerLogger.Log(ActionTextHelper.ActivityApprovedSuccessfully, approvedCircuitBreakerActivities);

                NotifyRemovedActivities(approvedCircuitBreakerActivities);

                pushSynchronizer.Enqueue(approvedPushActionInfos);
            }
        }

        public void QuarantineCircuitBreakerActivities(IEnumerable<Guid> quarantinedCircuitBreakerActivitiesIds)
        {
            var quarantinedCircuitBreakerActivities = GetCircuitBreakerActivities(
                quarantinedCircuitBreakerActivitiesIds, 
                out var userCircuitBreakerActivities, 
                out var ndSyncStorage);
            
            if (!quarantinedCircuitBreakerActivities.Any())
            {
                ndSyncStorage?.Dispose();
                return;
            }

            // Pruning works only on the matched batch. A child whose folder creation is not in
            // this batch is kept and quarantined on its own.
            quarantinedCircuitBreakerActivities = OptimizeCircuitBreakerActivitiesToQuarantine(quarantinedCircuitBreakerActivities);

            using (ndSyncStorage)
            {
                quarantineManager.QuarantineCircuitBreakerActivities(quarantinedCircuitBreakerActivities, ndSyncStorage);
                // Commits whatever the quarantine manager changed through the shared storage
                // handle.
                ndSyncStorage.SaveChanges();
            }
        }

        public void ResetCircuitBreakerState()
        {
            var loggedInUserId = userAdapter.GetLoggedInUserId();
            // With no logged-in user the reset does nothing: no state change, no suspension, no
            // log entry.
            if (string.IsNullOrWhiteSpace(loggedInUserId))
            {
                return;
            }

            circuitBreakerStateManager.ResetCircuitBreaker(loggedInUserId);
            circuitBreakerStateManager.DisableCircuitBreakerFor(TimeSpan.FromMinutes(SuspendTrackingPeriod));
            // Suspicious activities get their own short-lived storage scope, opened only after the
            // breaker has been reset and suspended.
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                suspiciousActivitiesAdapter.RemoveSuspiciousActivities(loggedInUserId, ndSyncStorage);
            }

            circuitBreakerLogger.Log(ActionTextHelper.SyncingResumed);
        }

        /// <summary>
        /// Returns the user's stored activities whose UniqueIdentifier is among the given ids, in
        /// the stored order. Unknown ids are ignored, and an id passed twice yields its activity
        /// twice. The full user list is handed back through userCircuitBreakerActivities for the
        /// parent-folder search. ndSyncStorage stays null on the two early exits. Otherwise it is
        /// open and owned by the caller, except when loading throws: then it is disposed here
        /// before the exception is rethrown.
        /// </summary>
        private List<CircuitBreakerActivity> GetCircuitBreakerActivities(
            IEnumerable<Guid> circuitBreakerActivitiesIds,
            out List<CircuitBreakerActivity> userCircuitBreakerActivities,
            out INdSyncStorage ndSyncStorage)
        {
            ndSyncStorage = null;
            userCircuitBreakerActivities = new List<CircuitBreakerActivity>();

            List<CircuitBreakerActivity> circuitBreakerActivities;
            if (!circuitBreakerActivitiesIds.Any())
            {
                return new List<CircuitBreakerActivity>();
            }

            var loggedInUserId = userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(loggedInUserId))
            { 
                return new List<CircuitBreakerActivity>();
            }

            ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage();
            try
            {
                userCircuitBreakerActivities = circuitBreakerActivitiesAdapter.GetCircuitBreakerActivities(loggedInUserId, ndSyncStorage).ToList();
                circuitBreakerActivities = userCircuitBreakerActivities
                    .Join(
                        circuitBreakerActivitiesIds,
                        circuitBreakerActivity => circuitBreakerActivity.UniqueIdentifier,
                        circuitBreakerActivityId => circuitBreakerActivityId,
                        (circuitBreakerActivity, _) => circuitBreakerActivity).ToList();
            }
            catch
            {
                ndSyncStorage.Dispose();
                throw;
            }

            return circuitBreakerActivities;
        }

        private IEnumerable<CircuitBreakerActivity> GetFolderCreationActivitiesToApprove(
            IEnumerable<CircuitBreakerActivity> approvedCreationActivities,
            List<CircuitBreakerActivity> userCircuitBreakerActivities)
        {
            // Folder creations are searched among all of the user's pending activities, not just
            // the approved ones. An unrequested parent folder creation is therefore approved along
            // with its child.
            var folderCreationActivities = userCircuitBreakerActivities.Where(activity => activity.IsCreated() && !activity.IsFile)
                .ToList();
            return approvedCreationActivities.SelectMany(activity => GetParentFolderCreationActivities(activity, folderCreationActivities));
        }

        /// <summary>
        /// Walks upward lazily. It looks for a folder creation whose RelativePath equals the
        /// current Path (case-insensitive), yields it, and continues from that folder's Path. It
        /// stops at the first level with no pending folder creation. For example, a new file with
        /// Path "Docs\New" matches a folder creation whose RelativePath is "docs\new", and the walk
        /// continues from that folder's Path.
        /// </summary>
        private IEnumerable<CircuitBreakerActivity> GetParentFolderCreationActivities(
            CircuitBreakerActivity approvedCreationActivity,
            List<CircuitBreakerActivity> folderCreationCircuitBreakerActivities)
        {
            var activityPath = approvedCreationActivity.Path;
            while (true)
            {
                var parentFolderCircuitBreakerActivity = GetParentFolderCreationActivity(activityPath, folderCreationCircuitBreakerActivities);
                if (parentFolderCircuitBreakerActivity == null)
                {
                    yield break;
                }

                yield return parentFolderCircuitBreakerActivity;
                activityPath = parentFolderCircuitBreakerActivity.Path;
            }
        }

        private CircuitBreakerActivity GetParentFolderCreationActivity(
            string parentFolderPath,
            List<CircuitBreakerActivity> folderCreationCircuitBreakerActivities)
        {
            // The first match wins if several folder creations share the same relative path.
            return folderCreationCircuitBreakerActivities.FirstOrDefault(activity => activity.RelativePath.Equals(parentFolderPath, StringComparison.OrdinalIgnoreCase));
        }

        private IEnumerable<PushActionInfo> CreateApprovedPushActions(CircuitBreakerActivity circuitBreakerActivity)
        {
            var pushActionTypes = new List<PushActionType>();
            // Delete and Create are exclusive and take precedence. Otherwise Update and Rename can
            // both apply, so an updated and renamed item yields an Update action followed by a
            // Rename action. An activity with none of these flags yields no push action.
            if (circuitBreakerActivity.IsDeleted())
            {
                pushActionTypes.Add(PushActionType.Delete);
            }
            else if (circuitBreakerActivity.IsCreated())
            {
                pushActionTypes.Add(PushActionType.Create);
            }
            else
            {
                if (circuitBreakerActivity.IsUpdated())
                {
                    pushActionTypes.Add(PushActionType.Update);
                }

                if (circuitBreakerActivity.IsRenamed())
                {
                    pushActionTypes.Add(PushActionType.Rename);
                }
            }

            return pushActionTypes.Select(pushActionType => CreateApprovedPushActionInfo(circuitBreakerActivity, pushActionType));
        }

        private PushActionInfo CreateApprovedPushActionInfo(CircuitBreakerActivity circuitBreakerActivity, PushActionType pushActionType)
        {
            // Every action built here is marked approved. Both envelope ids stay null when the
            // activity has no ActivitySyncItem.
            return new PushActionInfo(
                pushActionType,
                circuitBreakerActivity.RelativePath,
                circuitBreakerActivity.UserId,
                circuitBreakerActivity.PreviousName)
            {
                IsApproved = true,
                ItemEnvelopeId = circuitBreakerActivity.ActivitySyncItem?.EnvelopeId,
                ParentContainerEnvelopeId = circuitBreakerActivity.ActivitySyncItem?.ParentContainerEnvelopeId
            };
        }
        
        private void RemoveApprovedCircuitBreakerActivities(IEnumerable<CircuitBreakerActivity> approvedCircuitBreakerActivities, INdSyncStorage ndSyncStorage)
        {
            circuitBreakerActivitiesAdapter.RemoveCircuitBreakerActivities(approvedCircuitBreakerActivities, ndSyncStorage);
            ndSyncStorage.SaveChanges();
        }

        private void NotifyRemovedActivities(IEnumerable<CircuitBreakerActivity> removedCircuitBreakerActivities)
        {
            foreach (var removedActivity in removedCircuitBreakerActivities)
            {
                // Each activity is reported individually with the flag set to true, after its
                // removal has been saved.
                circuitBreakerActivityChangeNotifier.NotifyAboutModifiedActivity(removedActivity, true);
            }
        }

        /// <summary>
        /// Removes creations that sit inside a folder created in the same batch. The folder
        /// creation itself is kept. For example, with a created folder "A" and a created file
        /// "A\b.txt", only "A" remains. An update to "A\c.txt" stays, because only creations are
        /// dropped.
        /// </summary>
        private List<CircuitBreakerActivity> OptimizeCircuitBreakerActivitiesToQuarantine(List<CircuitBreakerActivity> circuitBreakerActivitiesToQuarantine)
        {
            var folderCreationCircuitBreakerActivities = circuitBreakerActivitiesToQuarantine
                .Where(activity => activity.IsCreated() && !activity.IsFile)
                .ToList();
            if (!folderCreationCircuitBreakerActivities.Any())
            {
                // Without any folder creation in the batch, the same list instance is returned
                // untouched.
                return circuitBreakerActivitiesToQuarantine;
            }

            return circuitBreakerActivitiesToQuarantine
                .Where(activity => !IsChildCreationActivity(activity, folderCreationCircuitBreakerActivities))
                .ToList();
        }

        private bool IsChildCreationActivity(
            CircuitBreakerActivity circuitBreakerActivity,
            List<CircuitBreakerActivity> folderCircuitBreakerActivities)
        {
            if (!circuitBreakerActivity.IsCreated())
            {
                return false;
            }

            return folderCircuitBreakerActivities.Any(folderActivity => IsChildActivity(circuitBreakerActivity, folderActivity));
        }

        private bool IsChildActivity(
            CircuitBreakerActivity circuitBreakerActivity,
            CircuitBreakerActivity folderCircuitBreakerActivity)
        {
            // The trailing separator stops "A" from matching a sibling such as "AB\c.txt".
            // StartsWith without a comparison argument is case-sensitive, unlike the
            // case-insensitive match used when approving.
            var folderActivityPathPattern = $"{folderCircuitBreakerActivity.RelativePath}{Path.DirectorySeparatorChar}";
            return circuitBreakerActivity.RelativePath.StartsWith(folderActivityPathPattern);
        }
    }
}

/*
 * Reads and writes suspicious circuit-breaker activities on a caller-supplied INdSyncStorage; it
 * holds no state of its own. Every lookup starts from one user's activities, with the linked
 * SyncItem eager-loaded. An activity is matched to a sync item by its foreign key first, then by
 * envelope ID. A delete push action is matched instead by parent path and item name. Adding and
 * removing save at once, but TrySetSuspiciousActivitySyncStatus only changes the tracked entity
 * and leaves the saving to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;

namespace ZentaNor.SyncClient.Common.DAL
{
    public class SuspiciousActivitiesAdapter : ISuspiciousActivitiesAdapter
    {
        public IEnumerable<CircuitBreakerSuspiciousActivity> GetSuspiciousActivities(
            string userId,
            INdSyncStorage ndSyncStorage)
        {
            // ToList runs the query at once, so the result no longer depends on the storage
            // context staying open.
            return
                GetUserSuspiciousActivities(userId, ndSyncStorage)
                    .ToList();
        }

        private IQueryable<CircuitBreakerSuspiciousActivity> GetUserSuspiciousActivities(
            string userId,
            INdSyncStorage ndSyncStorage)
        {
            // Returns an unexecuted query; callers add filters that Entity Framework turns into
            // SQL, and Include loads each activity's SyncItem in the same query.
            var userActivitiesQueryable = ndSyncStorage
                .SuspiciousActivities.Where(activity => activity.UserId == userId)
                .Include(activity => activity.ActivitySyncItem);
            return userActivitiesQueryable;
        }

        public void AddSuspiciousActivity(
            CircuitBreakerSuspiciousActivity suspiciousActivity,
            INdSyncStorage ndSyncStorage)
        {
            ndSyncStorage.SuspiciousActivities.Add(suspiciousActivity);
            ndSyncStorage.SaveChanges();
        }

        public CircuitBreakerSuspiciousActivity GetSuspiciousActivity(
            SyncItem suspiciousActivitySyncItem,
            INdSyncStorage ndSyncStorage)
        {
            var userSuspiciousActivities = GetUserSuspiciousActivities(
                suspiciousActivitySyncItem.UserId,
                ndSyncStorage);
            return GetSuspiciousActivityForSyncItem(
                userSuspiciousActivities,
                suspiciousActivitySyncItem);
        }

        private CircuitBreakerSuspiciousActivity GetSuspiciousActivityForSyncItem(
            IQueryable<CircuitBreakerSuspiciousActivity> userSuspiciousActivities,
            SyncItem suspiciousActivitySyncItem)
        {
            // A push action with no sync item passes null here and gets no match.
            if (suspiciousActivitySyncItem == null)
            {
                return null;
            }

            // First match on the SyncItem foreign key. If none matches, the envelope-ID fallback
            // runs, but only when the item has a non-blank EnvelopeId.
            var suspiciousActivity = userSuspiciousActivities
                .FirstOrDefault(activity => activity.SyncItemKey ==
                                            suspiciousActivitySyncItem.Key);

            // Fallback - check activity via envelope ID.
            if (suspiciousActivity == null && !String.IsNullOrWhiteSpace(
                    suspiciousActivitySyncItem.EnvelopeId))
            {
                suspiciousActivity = userSuspiciousActivities
                    .FirstOrDefault(activity => activity.EnvelopeId ==
                                                suspiciousActivitySyncItem.EnvelopeId);
            }

            return suspiciousActivity;
        }

        public bool TrySetSuspiciousActivitySyncStatus(
            PushActionBase pushAction,
            CircuitBreakerSyncStatus syncStatusToSet,
            INdSyncStorage ndSyncStorage,
            out CircuitBreakerSuspiciousActivity suspiciousActivity)
        {
           // Fills the out parameter even when no match is found, in which case it is null and the
           // method returns false.
           suspiciousActivity = GetSuspiciousActivity(pushAction, ndSyncStorage);

            if (suspiciousActivity == null)
            {
                return false;
            }

            // Only the tracked entity changes; nothing here calls SaveChanges, so the caller must
            // save the same ndSyncStorage for the status to be stored.
            suspiciousActivity.SyncStatus = syncStatusToSet;
            return true;
        }

        private CircuitBreakerSuspiciousActivity GetSuspiciousActivity(
            PushActionBase pushAction,
            INdSyncStorage ndSyncStorage)
        {
            var userSuspiciousActivities = GetUserSuspiciousActivities(
                pushAction.UserId,
                ndSyncStorage);

            // A deleted item is looked up by location, not by sync item. From the matches, only an
            // activity of type Create is returned.
            if (pushAction.Type == PushActionType.Delete)
            {
                return GetSuspiciousActivitiesForRelativePath(
                        userSuspiciousActivities,
                        pushAction.ItemRelativePath)
                    .FirstOrDefault(
                        activity => activity.Type == CircuitBreakerActivityType.Create &&
                                    activity.Type != CircuitBreakerActivityType.Delete);
            }

            // Should use item's SyncItem for search
            return GetSuspiciousActivityForSyncItem(userSuspiciousActivities, pushAction.ItemSyncInfo);
        }

        private IQueryable<CircuitBreakerSuspiciousActivity>
            GetSuspiciousActivitiesForRelativePath(
                IQueryable<CircuitBreakerSuspiciousActivity> userSuspiciousActivities,
                string activityRelativePath)
        {
            // Splits the relative path into folder and name, for example "Docs\Reports\a.txt"
            // gives "Docs\Reports" and "a.txt"; an item at the root gives an empty folder string.
            var parentFolderRelativePath =
                Path.GetDirectoryName(activityRelativePath);
            var itemName = Path.GetFileName(activityRelativePath);

            // ToLower on both sides makes the match case-insensitive, so "DOCS" and "docs" match
            // as Path values.
            return userSuspiciousActivities.Where(activity =>
                activity.Path.ToLower() ==
                    parentFolderRelativePath.ToLower() &&
                activity.Name.ToLower() == itemName.ToLower());
        }

        public void RemoveSuspiciousActivities(
            string userId,
            INdSyncStorage ndSyncStorage)
        {
            var query = GetUserSuspiciousActivities(userId, ndSyncStorage);
            // The query runs when RemoveRange enumerates it, so every suspicious activity of the
            // user is deleted in one SaveChanges.
            RemoveSuspiciousActivities(query, ndSyncStorage);
        }

        public void RemoveSuspiciousActivities(
            IEnumerable<CircuitBreakerSuspiciousActivity> suspiciousActivities,
            INdSyncStorage ndSyncStorage)
        {
            // RemoveRange marks the given entities for deletion and SaveChanges deletes them at
            // once.
            ndSyncStorage.SuspiciousActivities.RemoveRange(suspiciousActivities);
            ndSyncStorage.SaveChanges();
        }
    }
}

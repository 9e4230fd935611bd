using nsIO = System.IO;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.DAL
{
    public class CircuitBreakerActivitiesAdapter : ICircuitBreakerActivitiesAdapter
    {
        /// <summary>
        /// Materialized so the caller gets a fixed list rather than a query that runs again on each
        /// enumeration.
        /// </summary>
        public IEnumerable<CircuitBreakerActivity> GetCircuitBreakerActivities(string userId, INdSyncStorage ndSyncStorage)
        {
            //If we decide to allow SQL access from other process, we must take care to query on just the relevant user records
            return GetUserCircuitBreakerActivities(userId, ndSyncStorage).ToList();
        }

        /// <summary>
        /// Returned as IQueryable so callers can add filters that run inside the storage query.
        /// Every lookup below goes through here, so it only sees this user's records.
        /// </summary>
        private IQueryable<CircuitBreakerActivity> GetUserCircuitBreakerActivities(string userId,
            INdSyncStorage ndSyncStorage)
        {
            return ndSyncStorage.CircuitBreakerActivities.Where(activity => activity.UserId == userId);
        }

        public void AddCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity,
            INdSyncStorage ndSyncStorage)
        {
            ndSyncStorage.CircuitBreakerActivities.Add(circuitBreakerActivity);
        }

        public CircuitBreakerActivity GetCircuitBreakerActivity(SyncItem activitySyncItem, INdSyncStorage ndSyncStorage)
        {
            // The key lookup runs first, and the envelope fallback applies only to synchronized
            // items. Null means neither lookup matched.
            var userActiitiesQuery = GetUserCircuitBreakerActivities(activitySyncItem.UserId, ndSyncStorage);
            var circuitBreakerActivity =
                userActiitiesQuery.FirstOrDefault(activity => activity.SyncItemKey == activitySyncItem.Key);
            //In case the activity was ran offline then after the sync item was matched via the identifier (rename/move) and negotiated with the cloud,
            //the sync item key was changed, so we need to test the sync item by Envelope Id and Parent Container Envelope Id
            if (circuitBreakerActivity == null && activitySyncItem.IsSynchronized)
                circuitBreakerActivity = userActiitiesQuery.FirstOrDefault(activity =>
                    activity.EnvelopeId == activitySyncItem.EnvelopeId &&
                    activity.ParentContainerId == activitySyncItem.ParentContainerEnvelopeId);

            return circuitBreakerActivity;
        }

        public CircuitBreakerActivity GetCircuitBreakerActivity(NdContainer activityNdContainer,
            INdSyncStorage ndSyncStorage)
        {
            return GetUserCircuitBreakerActivities(activityNdContainer.UserId, ndSyncStorage)
                .FirstOrDefault(activity =>
                    activity.EnvelopeId == activityNdContainer.EnvelopeId);
        }

        public CircuitBreakerActivity GetCircuitBreakerActivity(string activityRelativePath, string userId, INdSyncStorage ndSyncStorage)
        {
            var activityParentPath = nsIO.Path.GetDirectoryName(activityRelativePath);
            var activityName = nsIO.Path.GetFileName(activityRelativePath);

            // Delete-flagged activities are skipped, so a path reused after a delete finds only
            // the live activity. Path holds the parent folder and Name holds the last segment.
            return GetUserCircuitBreakerActivities(userId, ndSyncStorage)
                .FirstOrDefault(activity => !activity.Type.HasFlag(CircuitBreakerActivityType.Delete) &&
                              activity.Path == activityParentPath &&
                              activity.Name == activityName);
        }

        public IEnumerable<CircuitBreakerActivity> GetAllChildCircuitBreakerActivities(
            CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage)
        {
            var activityRelativePath = nsIO.Path.Combine(circuitBreakerActivity.Path, circuitBreakerActivity.Name);
            // The trailing separator keeps siblings out: for "Docs\A", "Docs\A\X" matches but
            // "Docs\AB" does not. A Path equal to the full path catches direct children.
            var activityRelativePathWithDirectorySeparator = $"{activityRelativePath}{nsIO.Path.DirectorySeparatorChar}";

            //If we decide to allow SQL access from other process, we must take care to query on just the relevant user records
            return GetUserCircuitBreakerActivities(circuitBreakerActivity.UserId, ndSyncStorage)
                .Where(activity => (string.Equals(activity.Path, activityRelativePath) || activity.Path.StartsWith(activityRelativePathWithDirectorySeparator)))
                .ToList();
        }

        public void RemoveCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity,
            INdSyncStorage ndSyncStorage)
        {
            ndSyncStorage.CircuitBreakerActivities.Remove(circuitBreakerActivity);
        }

        public void RemoveCircuitBreakerActivities(IEnumerable<CircuitBreakerActivity> circuitBreakerActivities, INdSyncStorage ndSyncStorage)
        {
            ndSyncStorage.CircuitBreakerActivities.RemoveRange(circuitBreakerActivities);
        }
    }
}

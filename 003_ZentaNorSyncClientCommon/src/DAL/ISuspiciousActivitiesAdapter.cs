/*
 * Contract for storing, reading and clearing suspicious circuit breaker activities per user. Each
 * call is given the INdSyncStorage to use.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    using System.Collections.Generic;
    using Infrastructure.Syncing.Push.PushActions;
    using Models;

    public interface ISuspiciousActivitiesAdapter
    {
        IEnumerable<CircuitBreakerSuspiciousActivity> GetSuspiciousActivities(string userId, INdSyncStorage ndSyncStorage);
        
        void AddSuspiciousActivity(CircuitBreakerSuspiciousActivity suspiciousActivity, INdSyncStorage ndSyncStorage);
        
        CircuitBreakerSuspiciousActivity GetSuspiciousActivity(SyncItem suspiciousActivitySyncItem, INdSyncStorage ndSyncStorage);

        /// <summary>
        /// Try pattern: the return value reports whether a status was set for the push action, and
        /// the matching activity is passed out.
        /// </summary>
        bool TrySetSuspiciousActivitySyncStatus(PushActionBase pushAction,
            CircuitBreakerSyncStatus syncStatusToSet,
            INdSyncStorage ndSyncStorage,
            out CircuitBreakerSuspiciousActivity suspiciousActivity);
        
        void RemoveSuspiciousActivities(string userId, INdSyncStorage ndSyncStorage);
        
        void RemoveSuspiciousActivities(IEnumerable<CircuitBreakerSuspiciousActivity> suspiciousActivities, INdSyncStorage ndSyncStorage);
    }
}

/*
 * Contract for reading, adding and removing circuit breaker activity records. Each member takes
 * the INdSyncStorage to work on, so callers pass in the storage they already hold. A single
 * activity can be looked up from a sync item, from an NdContainer, or from a relative path
 * together with a user id. Child activities of a given activity can be fetched as a set.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    using System.Collections.Generic;
    using Models;

    public interface ICircuitBreakerActivitiesAdapter
    {
        IEnumerable<CircuitBreakerActivity> GetCircuitBreakerActivities(string userId, INdSyncStorage ndSyncStorage);
        
        void AddCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage);
        
        CircuitBreakerActivity GetCircuitBreakerActivity(SyncItem activitySyncItem, INdSyncStorage ndSyncStorage);
        
        CircuitBreakerActivity GetCircuitBreakerActivity(NdContainer activityNdContainer, INdSyncStorage ndSyncStorage);
        
        CircuitBreakerActivity GetCircuitBreakerActivity(string activityRelativePath, string userId, INdSyncStorage ndSyncStorage);
        
        IEnumerable<CircuitBreakerActivity> GetAllChildCircuitBreakerActivities(CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage);
        
        void RemoveCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity, INdSyncStorage ndSyncStorage);
        
        void RemoveCircuitBreakerActivities(IEnumerable<CircuitBreakerActivity> circuitBreakerActivities, INdSyncStorage ndSyncStorage);
    }
}

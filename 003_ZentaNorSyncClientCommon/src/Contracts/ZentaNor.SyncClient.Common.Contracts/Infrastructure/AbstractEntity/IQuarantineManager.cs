/*
 * Declares one operation that quarantines circuit breaker activities, with the storage passed in
 * on each call.
 */
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IQuarantineManager
    {
        void QuarantineCircuitBreakerActivities(IEnumerable<CircuitBreakerActivity> circuitBreakerActivities,
            INdSyncStorage ndSyncStorage);
    }
}

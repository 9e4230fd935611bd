/*
 * Declares notifications for circuit-breaker activities of type T, which must derive from
 * CircuitBreakerActivityBase. It takes either one activity with a flag saying whether it was
 * removed, or a batch of modified activities passed with the storage for saving.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerActivityChangeNotifier<T> where T : CircuitBreakerActivityBase
    {
        void NotifyAboutModifiedActivity(T circuitBreakerActivity, bool isRemoved);

        void SaveAndNotifyAboutModifiedActivities(
            IEnumerable<T> modifiedCircuitBreakerActivities,
            INdSyncStorage ndSyncStorage);
    }
}

/*
 * Declares how circuit-breaker metadata is derived from push data. It gives a UTC activity time
 * and an activity type, each for either a PushActionBase or a PushActionInfo, plus a sync status
 * from a push result.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerMetadataProvider
    {
        DateTime GetActivityDateTimeUtc(PushActionBase pushAction);

        DateTime GetActivityDateTimeUtc(PushActionInfo pushActionInfo);

        CircuitBreakerActivityType GetCircuitBreakerActivityType(PushActionBase pushAction);

        CircuitBreakerActivityType GetCircuitBreakerActivityType(PushActionInfo pushActionInfo);

        /// <summary>
        /// The return type is nullable, so a push result may map to no circuit-breaker status at
        /// all.
        /// </summary>
        CircuitBreakerSyncStatus? GetCircuitBreakerSyncStatus(PushActionResult pushActionResult);
    }
}

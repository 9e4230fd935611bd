/*
 * Declares two checks of whether a collection of suspicious activities meets the circuit-breaker
 * threshold.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using System;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerAnalyzer
    {
        /// <summary>
        /// No time window is passed here; the parameter name states the activities are already
        /// within the time frame, so only the count threshold applies.
        /// </summary>
        bool CheckIfCircuitBreakerCriteriaMet(
            ICollection<CircuitBreakerSuspiciousActivity> suspiciousActivitiesWithinTimeFrame,
            int circuitBreakerNumberOfActivities);

        /// <summary>
        /// Also takes the rolling TimeSpan window, for a collection not yet limited to it.
        /// </summary>
        bool CheckIfCircuitBreakerCriteriaMet(
            ICollection<CircuitBreakerSuspiciousActivity> suspiciousActivities,
            int circuitBreakerNumberOfActivities,
            TimeSpan circuitBreakerRollingTimeFrame);
    }
}

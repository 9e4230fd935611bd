/*
 * Declares how circuit-breaker activities are resolved by Guid, either approved or quarantined,
 * and how the whole circuit-breaker state is reset.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerResolver
    {
        void ApproveCircuitBreakerActivities(IEnumerable<Guid> approvedCircuitBreakerActivitiesIds);

        void QuarantineCircuitBreakerActivities(IEnumerable<Guid> quarantinedCircuitBreakerActivitiesIds);

        void ResetCircuitBreakerState();
    }
}

/*
 * Declares the circuit breaker's runtime state: triggered and enabled flags, trigger and reset
 * calls for a user id, toggling the enabled state, and disabling it for a TimeSpan.
 */
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerStateManager
    {
        bool IsTriggered { get; }

        bool IsEnabled { get; }

        void TriggerCircuitBreaker(string userId);

        void ResetCircuitBreaker(string userId);

        void ChangeEnabledState(bool enable);

        void DisableCircuitBreakerFor(TimeSpan period);
    }
}

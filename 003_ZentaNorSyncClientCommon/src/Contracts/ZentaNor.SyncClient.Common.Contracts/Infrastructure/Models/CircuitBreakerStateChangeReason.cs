/*
 * Lists the reasons a circuit breaker state can change: its criteria were met, a persisted state
 * was restored, it was resolved, or the user logged out.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
    public enum CircuitBreakerStateChangeReason
    {
        CircuitBreakerCriteriaHaveBeenMet,
        RestoringPersistedCircuitBreakerState,
        CircuitBreakerHasBeenResolved,
        UserHasLoggedOut
    }
}

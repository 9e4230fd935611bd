/*
 * Outcome of a circuit breaker sync attempt, with values 0 through 3.
 */
namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public enum CircuitBreakerSyncStatus
    {
        SuccessfullySynced,
        SyncedUnsuccessfully,
        RejectedByClient,
        SyncNotAttempted
    }
}

/*
 * Factory contract that wraps circuit-breaker model objects, either a suspicious activity or an
 * activity, in their matching view models.
 */
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.ViewModels.Factories
{
    public interface ICircuitBreakerViewModelFactory
    {
        SuspiciousActivityViewModel CreateSuspiciousActivityViewModel(
            CircuitBreakerSuspiciousActivity suspiciousActivity);

        CircuitBreakerActivityViewModel CreateCircuitBreakerActivityViewModel(CircuitBreakerActivity circuitBreakerActivity);
    }
}

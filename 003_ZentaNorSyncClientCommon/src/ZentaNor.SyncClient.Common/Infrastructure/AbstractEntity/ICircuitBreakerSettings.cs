/*
 * Extends IBaseSettings with three read-write circuit-breaker settings: an enabled flag, a number
 * of activities and a number of minutes.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerSettings : IBaseSettings
    {
        bool CircuitBreakerEnabled { get; set; }

        int CircuitBreakerActivities { get; set; }

        int CircuitBreakerMinutes { get; set; }
    }
}

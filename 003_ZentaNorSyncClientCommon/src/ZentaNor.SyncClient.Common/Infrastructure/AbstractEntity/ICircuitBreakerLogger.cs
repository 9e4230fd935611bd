/*
 * Declares circuit-breaker log methods that take a message alone, a message with one activity, or
 * a message with a sequence of activities.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerLogger
    {
        void Log(string message);

        void Log(string message, CircuitBreakerActivityBase activity);

        void Log(string message, IEnumerable<CircuitBreakerActivityBase> circuitBreakerActivities);
    }
}

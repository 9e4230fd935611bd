/*
 * Answers whether a circuit-breaker activity includes a given kind of change by testing bits in
 * its Type flags, and moves its stored occurrence time forward but never back. All five Is* checks
 * go through one private flag test, so an activity whose Type combines several values answers true
 * to each matching check.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.DAL.Models;
    using System;

    public static class CircuitBreakerActivityExtensions
    {
        public static bool IsDeleted(this CircuitBreakerActivityBase circuitBreakerActivity)
        {
            return circuitBreakerActivity.CheckIfExpectedActivityType(CircuitBreakerActivityType.Delete);
        }

        public static bool IsUnsynced(this CircuitBreakerActivityBase circuitBreakerActivity)
        {
            return circuitBreakerActivity.CheckIfExpectedActivityType(CircuitBreakerActivityType.Unsync);
        }

        public static bool IsUpdated(this CircuitBreakerActivityBase circuitBreakerActivity)
        {
            return circuitBreakerActivity.CheckIfExpectedActivityType(CircuitBreakerActivityType.Update);
        }

        public static bool IsCreated(this CircuitBreakerActivityBase circuitBreakerActivity)
        {
            return circuitBreakerActivity.CheckIfExpectedActivityType(CircuitBreakerActivityType.Create);
        }

        public static bool IsRenamed(this CircuitBreakerActivityBase circuitBreakerActivity)
        {
            return circuitBreakerActivity.CheckIfExpectedActivityType(CircuitBreakerActivityType.Rename);
        }

        public static void UpdateOccurrenceDateIfGreater(this CircuitBreakerActivityBase circuitBreakerActivity, DateTime activityOccurrenceDateTimeUtc)
        {
            // Compares raw ticks and keeps the larger one, so a stored 500 stays 500 when 300
            // comes in, and is replaced when 700 comes in.
            circuitBreakerActivity.OccurrenceDateTimeUtcTicks = Math.Max(circuitBreakerActivity.OccurrenceDateTimeUtcTicks, activityOccurrenceDateTimeUtc.Ticks);
        }

        private static bool CheckIfExpectedActivityType(this CircuitBreakerActivityBase circuitBreakerActivity, CircuitBreakerActivityType expectedCircuitBreakerActivityType)
        {
            // True only when every bit of the expected value is also set in Type; any extra bits
            // in Type are ignored.
            return (circuitBreakerActivity.Type & expectedCircuitBreakerActivityType) == expectedCircuitBreakerActivityType;
        }
    }
}

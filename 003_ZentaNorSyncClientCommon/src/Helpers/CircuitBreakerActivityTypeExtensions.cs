/*
 * Splits a flags value into each defined enum member whose bits are all present in it, in
 * Enum.GetValues order; a member with value zero, if defined, is always included.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.DAL.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CircuitBreakerActivityTypeExtensions
    {
        public static IEnumerable<CircuitBreakerActivityType> GetIndividualFlags(this CircuitBreakerActivityType activityType)
        {
            return Enum.GetValues(typeof(CircuitBreakerActivityType))
                .Cast<CircuitBreakerActivityType>()
                .Where(type => (activityType & type) == type);
        }
    }
}

/*
 * Bit flags: the shifts give Create 1, Update 2, Rename 4, Delete 8 and Unsync 16, so kinds
 * combine.
 */
namespace ZentaNor.SyncClient.Common.DAL.Models
{
    using System;
    
    [Flags]
    public enum CircuitBreakerActivityType
    {
        Create = 1,
        Update = 2,
        Rename = 2 << 1,
        Delete = 2 << 2,
        Unsync = 2 << 3,
    }
}

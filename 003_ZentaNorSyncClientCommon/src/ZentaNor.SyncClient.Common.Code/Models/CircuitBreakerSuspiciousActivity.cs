using System.ComponentModel.DataAnnotations;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    /// <summary>
    /// An entity representing a single suspicious activity.
    /// </summary>
    public class CircuitBreakerSuspiciousActivity : CircuitBreakerActivityBase
    {
        /// <summary>
        /// Null until a sync status is set for this activity.
        /// </summary>
        public CircuitBreakerSyncStatus? SyncStatus { get; set; }
    }
}

/*
 * Plain data holder for four integer retention settings, paired for sync sessions and logs.
 */
namespace ZentaNor.LDService.Dashboard.Models
{
    public class ServiceRetentionPolicyModel
    {
        /// <summary>
        /// Setters accept any int, including zero or negative values.
        /// </summary>
        public int SyncSessionsRetentionPeriod { get; set; }
        public int SyncSessionsRetentionAmount { get; set; }
        public int LogsRetentionPeriod { get; set; }
        public int LogsRetentionAmount { get; set; }
    }
}

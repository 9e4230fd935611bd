/*
 * A snapshot of service-wide statistics that HomePageModel copies into its own properties.
 * DocumentsCountByCabinet holds a count per cabinet, and HomePageModel sums it to get the total.
 */
using System.Collections.Generic;
using ZentaNor.LDService.Common.Enums;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class ServiceStatisticModel
    {
        public SynchronizationStatus ServiceStatus { get; set; }

        public System.DateTime RestLatestSuccessCallDateTimeUtc { get; set; }
        public string RestLatestSuccessCallHost { get; set; }

        public long StorageFileSize { get; set; }
        public long DocumentsSyncedForLast24H { get; set; }

        public IDictionary<string, long> DocumentsCountByCabinet { get; set; }

        public bool IsPaused { get; set; }

        public long RunningJobsCount { get; set; }
    }
}

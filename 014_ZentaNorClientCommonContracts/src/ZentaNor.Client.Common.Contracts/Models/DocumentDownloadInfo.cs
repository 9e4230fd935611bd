/*
 * Records a downloaded document's local path, its target process info, and time benchmarks taken
 * when the download starts and when it finishes.
 */
using ZentaNor.Client.Common.Contracts.Models.Splunk;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class DocumentDownloadInfo
    {
        public string FilePath { get; set; }

        public TargetProcessInfo TargetProcessInfo { get; set; }

        public TimeBenchmarkContent StartDownloadingTimeBenchmark { get; set; }

        public TimeBenchmarkContent FinishDownloadingTimeBenchmark { get; set; }
    }
}

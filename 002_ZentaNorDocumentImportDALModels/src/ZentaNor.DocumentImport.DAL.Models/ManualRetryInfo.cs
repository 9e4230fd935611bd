/*
 * Retry bookkeeping on each file entry: manual attempt count, boolean flags keyed by string, and
 * reschedule and explicit-cancel flags.
 */
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class ManualRetryInfo
    {
        public int Attempt { get; set; }

        public Dictionary<string, bool> ShouldIncreaseCounter { get; set; } = new Dictionary<string, bool>();

        public bool RescheduleManualRetry { get; set; }

        public bool IsExplicitlyCanceled { get; set; }
    }
}

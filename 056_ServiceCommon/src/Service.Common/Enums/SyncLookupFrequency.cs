using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum SyncLookupFrequency
    {
        /// <summary>
        /// The members after Daily take 1 to 3 implicitly, and EveryWeek shares Daily's value 0.
        /// </summary>
        [Description("Daily")]
        Daily = 0,

        [Description("Every 12 Hours")]
        Every12Hours,

        [Description("Every 8 Hours")]
        Every8Hours,

        [Description("Every 4 Hours")]
        Every4Hours,

        // The default the settings fall back to; the schedule has no weekly run, so it runs daily.
        [Description("Daily")]
        EveryWeek = Daily
    }
}

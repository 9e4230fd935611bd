/*
 * Five frequencies numbered 0 to 4 from Daily down to Every30Minutes; EveryDay, EveryHour and
 * HalfAHour are aliases sharing those values and Descriptions.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum SyncFrequency
    {
        [Description("Daily")]
        Daily = 0,

        [Description("Every 6 Hours")]
        Every6Hours,

        [Description("Every 2 Hours")]
        Every2Hours,

        [Description("Hourly")]
        Hourly,

        [Description("Every 30 Minutes")]
        Every30Minutes,

        [Description("Daily")]
        EveryDay = Daily,

        [Description("Hourly")]
        EveryHour = Hourly,

        [Description("Every 30 Minutes")]
        HalfAHour = Every30Minutes
    }
}

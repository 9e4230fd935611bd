/*
 * Each value equals its period in days, for example Month is 30 and OneYear is 365, so it can be
 * used directly as a day count.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum LogRecordsRetentionPeriods
    {
        [Description("1 Day")]
        Day = 1,

        [Description("2 Days")]
        TwoDays = 2,

        [Description("1 Week")]
        Week = 7,

        [Description("2 Weeks")]
        TwoWeeks = 14,

        [Description("1 Month")]
        Month = 30,

        [Description("3 Months")]
        ThreeMonths = 90,

        [Description("6 Months")]
        SixMonths = 180,

        [Description("1 Year")]
        OneYear = 365
    }
}

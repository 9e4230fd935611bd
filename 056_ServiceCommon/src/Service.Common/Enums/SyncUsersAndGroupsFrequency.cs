/*
 * Four frequencies numbered 0 to 3; EveryDay is an alias of Daily with the same Description.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum SyncUsersAndGroupsFrequency
    {
        [Description("Daily")]
        Daily = 0,

        [Description("Every 12 Hours")]
        Every12Hours,

        [Description("Every 8 Hours")]
        Every8Hours,

        [Description("Every 4 Hours")]
        Every4Hours,

        [Description("Daily")]
        EveryDay = Daily
    }
}

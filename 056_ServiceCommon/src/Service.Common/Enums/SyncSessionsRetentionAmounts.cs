/*
 * Each value is a count of sync sessions; the Description repeats that count with comma grouping.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum SyncSessionsRetentionAmounts
    {
        [Description("1,000")]
        OneThousand = 1000,

        [Description("5,000")]
        FiveThousand = 5000,

        [Description("10,000")]
        TenThousand = 10000,

        [Description("50,000")]
        FiftyThousand = 50000,

        [Description("100,000")]
        OneHundredThousand = 100000
    }
}

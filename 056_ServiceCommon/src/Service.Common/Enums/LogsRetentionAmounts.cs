/*
 * Each value is a record count; the Description shows the same number with comma grouping for
 * display.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum LogsRetentionAmounts
    {
        [Description("100,000")]
        OneHundredThousand = 100000,

        [Description("500,000")]
        FiveHundredThousand = 500000,

        [Description("1,000,000")]
        OneMillion = 1000000,

        [Description("5,000,000")]
        FiveMillion = 5000000,

        [Description("10,000,000")]
        TenMillion = 10000000
    }
}

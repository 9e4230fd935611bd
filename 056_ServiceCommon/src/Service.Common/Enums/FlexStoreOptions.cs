/*
 * Two choices, All and Custom; the other three names are aliases of All with the same Description.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum FlexStoreOptions
    {
        [Description("All")]
        All,

        [Description("Custom")]
        Custom,

        [Description("All")]
        AllStores = All,

        [Description("All")]
        NoFlexStores = All,

        [Description("All")]
        None = All
    }
}

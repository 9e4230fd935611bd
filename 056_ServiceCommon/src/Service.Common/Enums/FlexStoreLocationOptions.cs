/*
 * Three location choices; every other name is an alias sharing the value All, Exclude or Include
 * with the same Description text, so converting a value back to a name may give any alias.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum FlexStoreLocationOptions
    {
        [Description("All")]
        All,

        [Description("Exclude")]
        Exclude,

        [Description("Include")]
        Include,

        [Description("All")]
        AllStores = All,

        [Description("All")]
        Everything = All,

        [Description("All")]
        None = All,

        [Description("All")]
        Dropbox = All,

        [Description("Exclude")]
        ExcludeStores = Exclude,

        [Description("Exclude")]
        Nowhere = Exclude
    }
}

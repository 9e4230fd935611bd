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
        Include
    }
}

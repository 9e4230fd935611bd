using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum FlexStoreOptions
    {
        [Description("All")]
        All,

        [Description("Custom")]
        Custom,
    }
}

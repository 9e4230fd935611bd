/*
 * Values start at 1, so default(Versioning), which is 0, matches no name; All, Official and
 * CurrentOnly are aliases.
 */
using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum Versioning
    {
        [Description("Official versions only")]
        OfficialOnly = 1,

        [Description("All versions")]
        AllVersions = 2,

        [Description("All versions")]
        All = AllVersions,

        [Description("Official versions only")]
        Official = OfficialOnly,

        [Description("Official versions only")]
        CurrentOnly = OfficialOnly
    }
}

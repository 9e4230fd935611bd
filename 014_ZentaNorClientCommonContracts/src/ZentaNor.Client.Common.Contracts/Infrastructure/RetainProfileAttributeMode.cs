/*
 * Three modes numbered 0 to 2; DoNotRetain is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public enum RetainProfileAttributeMode
    {
        DoNotRetain,
        RetainAndShow,
        SilentSave
    }
}

/*
 * Activity center tabs. GroupedByDate shares Recents' value, 1.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum ActivityCenterTab
    {
        Home,
        Recents,
        Cache,
        DocumentImport,
        GroupedByDate = Recents
    }
}

 /*
  * Enumeration of sources a location picker can navigate from, including Unknown.
  */
 namespace ZentaNor.Client.Common.Infrastructure
{
    public enum LocationNavigationSettings
    {
        LastUsedLocation,
        RecentLocations,
        RecentDocuments,
        FavoriteWorkspaces,
        RecentWorkspaces,
        Cabinet,
        Unknown,
        SuggestedLocation
    }
}

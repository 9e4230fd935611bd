namespace ZentaNor.Client.Common.Contracts.Enums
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
        SuggestedLocation,
        PersonalBin,
        PersonalCabinet,
        PersonalWorkspaceCabinet
    }
}

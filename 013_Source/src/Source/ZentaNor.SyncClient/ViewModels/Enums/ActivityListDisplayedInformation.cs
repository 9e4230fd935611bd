/*
 * Which content the activity list shows: synced documents, accessed documents or the home page.
 */
namespace ZentaNor.SyncClient.ViewModels.Enums
{
    public enum ActivityListDisplayedInformation
    {
        RecentlySyncedDocuments,
        RecentlyAccessedDocuments,
        HomePageContent
    }
}

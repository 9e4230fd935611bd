/*
 * Status of a recently synced document, from synced to checked in or out.
 */
namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public enum RecentlySyncedDocumentStatus
    {
        Synced,
        Renamed,
        Moved,
        Deleted,
        ErrorSyncing,
        CheckedIn,
        CheckedOut
    }
}

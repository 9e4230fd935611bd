namespace ZentaNor.SyncClient.Infrastructure.Messages
{
    /// <summary>
    /// Asks the activity window to reload its list of recently synced documents (sent when the settings that filter it change).
    /// </summary>
    public class ReloadRecentlySyncedDocumentListMessage
    {
    }
}

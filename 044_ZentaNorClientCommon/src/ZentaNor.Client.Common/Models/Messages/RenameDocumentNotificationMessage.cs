/*
 * Message carrying the notification text shown for a document rename.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class RenameDocumentNotificationMessage
    {
        public string NotificationMessage { get; set; }
    }
}

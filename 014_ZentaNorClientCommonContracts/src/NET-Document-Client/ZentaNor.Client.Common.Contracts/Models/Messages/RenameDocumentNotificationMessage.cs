/*
 * Carries the notification text for a renamed document as one settable string property.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class RenameDocumentNotificationMessage
    {
        public string NotificationMessage { get; set; }
    }
}

/*
 * Mutable message carrying one notification text string.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class RenameNdItemNotificationMessage
    {
        public string NotificationMessage { get; set; }
    }
}

/*
 * Wraps a NotifyStatusModel for the notification area's document list.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class DocumentStatusMessage : NotificationArea.IDocumentListMessage
    {
        public NotifyStatusModel Model { get; set; }
    }
}

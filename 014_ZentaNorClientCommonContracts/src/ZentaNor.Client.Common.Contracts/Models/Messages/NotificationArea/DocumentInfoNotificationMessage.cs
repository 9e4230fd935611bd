/*
 * Document message adding identifier and name strings to the inherited envelope id. It is also an
 * IDocumentListMessage.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class DocumentInfoNotificationMessage : DocumentNotificationMessageBase, IDocumentListMessage
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}

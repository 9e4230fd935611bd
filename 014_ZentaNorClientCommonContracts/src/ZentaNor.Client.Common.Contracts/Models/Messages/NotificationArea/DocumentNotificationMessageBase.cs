/*
 * Abstract base supplying the settable envelope id that document and version notification messages
 * inherit.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public abstract class DocumentNotificationMessageBase : IDocumentNotificationMessage
    {
        public string EnvelopeId { get; set; }
    }
}

/*
 * Identifies a notification message by a settable envelope identifier string.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public interface IDocumentNotificationMessage
    {
        string EnvelopeId { get; set; }
    }
}

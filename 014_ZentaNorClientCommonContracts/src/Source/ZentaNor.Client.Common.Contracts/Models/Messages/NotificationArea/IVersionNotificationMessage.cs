/*
 * Adds a version number and a version label to a document list message that is identified by an
 * envelope.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public interface IVersionNotificationMessage : IDocumentNotificationMessage, IDocumentListMessage
    {
        int VersionNumber { get; set; }

        string VersionLabel { get; set; }
    }
}

/*
 * Version message whose constructor fills the inherited envelope id, version number and label. It
 * is also an IDocumentListMessage.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class DeleteDocumentVersionMessage : VersionNotificationMessageBase, IDocumentListMessage
    {
        public DeleteDocumentVersionMessage(string envelopeId, int versionNumber, string versionLabel)
        {
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            VersionLabel = versionLabel;
        }
    }
}

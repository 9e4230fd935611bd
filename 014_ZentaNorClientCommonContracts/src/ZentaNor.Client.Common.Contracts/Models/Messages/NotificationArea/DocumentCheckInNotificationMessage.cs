/*
 * Version message built from envelope id, version number and label. It adds a settable force flag
 * and file path, which start as false and null.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class DocumentCheckInNotificationMessage : VersionNotificationMessageBase
    {
        public DocumentCheckInNotificationMessage(string envelopeId, int versionNumber, string versionLabel)
        {
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            VersionLabel = versionLabel;
        }

        public bool ForceCheckIn { get; set; }

        public string FilePath { get; set; }
    }
}

/*
 * Version message whose constructor maps id, version and label onto the inherited envelope id,
 * version number and version label.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class VersionWaitingForConnectionStateMessage : VersionNotificationMessageBase
    {
        public VersionWaitingForConnectionStateMessage(string id, int version, string versionLabel)
        {
            EnvelopeId = id;
            VersionNumber = version;
            VersionLabel = versionLabel;
        }
    }
}

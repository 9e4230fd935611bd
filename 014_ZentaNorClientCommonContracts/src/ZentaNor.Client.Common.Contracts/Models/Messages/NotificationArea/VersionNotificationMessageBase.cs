/*
 * Abstract base adding a settable integer version number and a version label string to the
 * envelope id.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public abstract class VersionNotificationMessageBase : DocumentNotificationMessageBase, IVersionNotificationMessage
    {
        public int VersionNumber { get; set; }

        public string VersionLabel { get; set; }
    }
}

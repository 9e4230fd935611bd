/*
 * Ticks-stamped version message adding an extension string. ToString joins extension, envelope id,
 * version number and ticks with double colons.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class VersionInfoNotificationMessage : VersionTicksNotificationMessageBase
    {
        public string Extension { get; set; }

        public override string ToString()
        {
            return $"VersionInfo::{Extension}::'{EnvelopeId}'::{VersionNumber}::{LocalTicks}";
        }
    }
}

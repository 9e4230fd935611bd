/*
 * Ticks-stamped version message with a settable read-only flag; it is also an
 * IVersionOpenStateMessage.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class VersionOpenedNotificationMessage : VersionTicksNotificationMessageBase, IVersionOpenStateMessage
    {
        public bool IsReadOnly { get; set; }
    }
}

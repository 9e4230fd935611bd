/*
 * Abstract version message base adding a settable long tick stamp, LocalTicks.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public abstract class VersionTicksNotificationMessageBase : VersionNotificationMessageBase
    {
        public long LocalTicks { get; set; }
    }
}

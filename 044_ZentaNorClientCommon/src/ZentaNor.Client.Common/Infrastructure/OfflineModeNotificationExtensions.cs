/*
 * Maps an OfflineModeNotification to the notices it shows. Both enables both checks, Restored or
 * Lost enables only its own, and any other value enables neither.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public static class OfflineModeNotificationExtensions
    {
        public static bool ShowRestored(this OfflineModeNotification notification)
        {
            return notification == OfflineModeNotification.Both || notification == OfflineModeNotification.Restored;
        }

        public static bool ShowLost(this OfflineModeNotification notification)
        {
            return notification == OfflineModeNotification.Both || notification == OfflineModeNotification.Lost;
        }
    }
}

using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    /// <summary>
    /// Extensions for the OfflineModeNotification enum
    /// </summary>
    public static class OfflineModeNotificationExtensions
    {
        /// <summary>
        /// Returns whether this is restored
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        public static bool ShowRestored(this OfflineModeNotification notification)
        {
            // Both and Restored return true, so Both also enables ShowLost.
            return notification == OfflineModeNotification.Both ||
                notification == OfflineModeNotification.Restored;
        }

        /// <summary>
        /// Returns whether this is lost
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        public static bool ShowLost(this OfflineModeNotification notification)
        {
            // Both and Lost return true; Restored alone returns false here.
            return notification == OfflineModeNotification.Both ||
                notification == OfflineModeNotification.Lost;
        }
    }
}

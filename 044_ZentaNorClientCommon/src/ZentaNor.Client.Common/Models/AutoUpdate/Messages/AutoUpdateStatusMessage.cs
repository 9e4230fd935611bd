/*
 * Message carrying an auto-update state and whether to show a notification for it.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Models.Messages
{
    public class AutoUpdateStatusMessage
    {
        public bool ShowNotification { get; set; }
        public AutoUpdateState State { get; set; }
    }
}

/*
 * Reports an auto-update state and whether the receiver should show a notification for it.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using ZentaNor.Client.Common.Contracts.Enums;

    public class AutoUpdateStatusMessage
    {
        public bool ShowNotification { get; set; }

        public AutoUpdateState State { get; set; }
    }
}

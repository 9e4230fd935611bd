/*
 * Version message with no constructor arguments. It records DateTime.Now ticks when created, and
 * callers may overwrite them through the public setter.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class VersionClosedNotificationMessage : VersionNotificationMessageBase, IVersionOpenStateMessage
    {
        public VersionClosedNotificationMessage()
        {
            LocalTicks = DateTime.Now.Ticks;
        }

        public long LocalTicks { get; set; }

        public string VersionLabel { get; set; }
    }
}

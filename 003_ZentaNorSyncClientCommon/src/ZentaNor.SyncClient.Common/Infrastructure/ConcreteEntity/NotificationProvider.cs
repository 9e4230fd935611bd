/*
 * Shows tray balloon notifications by pushing a ShowStandardBalloonMessage onto the global event
 * stream and logging each shown balloon. Info, warning and error variants differ only in icon. The
 * ForItem variants build the title from a resource format string and the item name. A caller can
 * ask for suppression, which allows at most one suppressed-mode balloon per icon type every few
 * seconds, tracked in a per-icon deadline dictionary. Calls without suppression are always shown
 * and neither read nor set that deadline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Properties;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using EnsureThat;
using ZentaNor.SyncClient.Common.Helpers;


namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NotificationProvider : INotificationProvider
    {
        /// <summary>
        /// Seconds during which further suppressed-mode balloons of the same icon type are dropped
        /// after one is shown.
        /// </summary>
        private const int DelayForExpirationTimeForShowMessage = 3;
        private readonly IEventStream globalEvents;
        private readonly IActionLogger actionLogger;
        /// <summary>
        /// Maps each icon type to the local time before which suppressed-mode balloons of that type
        /// are skipped; an icon type is absent until its first suppressed balloon.
        /// </summary>
        private Dictionary<ToolTipIcon, DateTime> notShowNewMessageExpiredTime;

        public NotificationProvider(
            IEventStream globalEvents,
            IActionLogger actionLogger)
        {
            this.globalEvents = globalEvents;
            this.actionLogger = actionLogger;
            notShowNewMessageExpiredTime = new Dictionary<ToolTipIcon, DateTime>();
        }

        public void ShowInfoBalloonMessage(string balloonTitle, string balloonText, bool suppressFurtherMessages = false)
        {
            ShowBallonMessage(balloonTitle, balloonText, ToolTipIcon.Info, suppressFurtherMessages);
        }

        public void ShowWarningBalloonMessage(string balloonTitle, string balloonText, bool suppressFurtherMessages = false)
        {
            ShowBallonMessage(balloonTitle, balloonText, ToolTipIcon.Warning, suppressFurtherMessages);
        }

        public void ShowErrorBalloonMessage(string balloonTitle, string balloonText, bool suppressFurtherMessages = false)
        {
            ShowBallonMessage(balloonTitle, balloonText, ToolTipIcon.Error, suppressFurtherMessages);
        }

        public void ShowInfoBalloonMessageForItem(string itemName, string balloonText, bool suppressFurtherMessages = false)
        {
            this.ShowInfoBalloonMessage(this.GetFormattedBalloonTitle(itemName), balloonText, suppressFurtherMessages);
        }

        public void ShowWarningBalloonMessageForItem(string itemName, string balloonText, bool suppressFurtherMessages = false)
        {
            this.ShowWarningBalloonMessage(this.GetFormattedBalloonTitle(itemName), balloonText, suppressFurtherMessages);
        }

        public void ShowErrorBalloonMessageForItem(string itemName, string balloonText, bool suppressFurtherMessages = false)
        {
            this.ShowErrorBalloonMessage(this.GetFormattedBalloonTitle(itemName), balloonText, suppressFurtherMessages);
        }

        private string GetFormattedBalloonTitle(string itemName)
        {
            // The item name fills the resource format string, so its placeholder decides where the
            // name appears in the title.
            return string.Format(Resources.NdSyncFormattedCaption, itemName);
        }

        /// <summary>
        /// Returns true when no deadline has been recorded for this icon type, or when the recorded
        /// deadline has passed.
        /// </summary>
        private bool IsExpiredDateMessage(ToolTipIcon toolTipIconType)
        {
            if (notShowNewMessageExpiredTime.All(k => k.Key != toolTipIconType))
            {
                return true;
            }
            var expiredDateMessage = notShowNewMessageExpiredTime.FirstOrDefault(k => k.Key == toolTipIconType);
            return DateTime.Now > expiredDateMessage.Value;
        }
        private void SetExpirationTimeMessage(ToolTipIcon toolTipIconType)
        {
            var expirationDate = DateTime.Now.AddSeconds(DelayForExpirationTimeForShowMessage);
            if (notShowNewMessageExpiredTime.All(k => k.Key != toolTipIconType))
            {
                notShowNewMessageExpiredTime.Add(toolTipIconType, expirationDate);
                return;
            }
            notShowNewMessageExpiredTime[toolTipIconType] = expirationDate;
        }

        /// <summary>
        /// Example: a suppressed warning at 10:00:00 is shown and sets a deadline of 10:00:03;
        /// another suppressed warning at 10:00:02 is dropped, while one at 10:00:04 is shown and
        /// moves the deadline to 10:00:07. Error balloons have their own deadline.
        /// </summary>
        private void ShowBallonMessage(string balloonTitle, string balloonText, ToolTipIcon balloonIcon, bool suppressFurtherMessages = false)
        {
            if (suppressFurtherMessages)
            {
                if (!this.IsExpiredDateMessage(balloonIcon))
                {
                    return;
                }
                this.SetExpirationTimeMessage(balloonIcon);
            }
            var showStandardBalloonMessage = new ShowStandardBalloonMessage
            {
                Title = balloonTitle,
                Text = balloonText,
                BalloonIcon = balloonIcon
            };
            // The event is pushed before logging, and the logger receives the same message object
            // that was pushed.
            globalEvents.Push(showStandardBalloonMessage);
            this.actionLogger.Log(
                ActionTextHelper.BalloonMessageShown,
                showStandardBalloonMessage);
        }
    }
}

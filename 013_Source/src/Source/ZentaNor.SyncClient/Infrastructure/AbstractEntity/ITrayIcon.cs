/*
 * Abstracts a disposable notification-area icon with click events, tooltip text, an icon image,
 * and a balloon notification with a header, a body and an icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZentaNor.SyncClient.Infrastructure.AbstractEntity
{
    public interface ITrayIcon : IDisposable
    {
        event EventHandler MouseClick;
        event EventHandler MouseDoubleClick;
        string ToolTip { get; set; }
        Icon Icon { get; set; }

        void ShowNotification(string header, string body, ToolTipIcon notificationIcon);
    }
}

/*
 * Implements the tray icon contract on a Windows Forms NotifyIcon, which becomes visible as soon
 * as it is constructed. Its mouse click and double-click events are re-raised through this class's
 * own events with the original sender and arguments. The tooltip and the icon pass straight
 * through to the NotifyIcon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Infrastructure.ConcreteEntity
{
    public class WindowsFormsTrayIcon : ITrayIcon
    {
        /// <summary>
        /// Balloon display time in milliseconds, passed to ShowBalloonTip.
        /// </summary>
        private const int NotificationTimeout = 3000;

        public event System.EventHandler MouseClick;
        public event System.EventHandler MouseDoubleClick;

        private readonly NotifyIcon windowsFormsTrayIcon;

        public WindowsFormsTrayIcon()
        {
            windowsFormsTrayIcon = new NotifyIcon
            {
                Visible = true
            };

            windowsFormsTrayIcon.MouseClick += (sender, args) => MouseClick?.Invoke(sender, args);
            windowsFormsTrayIcon.MouseDoubleClick += (sender, args) => MouseDoubleClick?.Invoke(sender, args);
        }

        public string ToolTip
        {
            get => windowsFormsTrayIcon.Text;
            set => windowsFormsTrayIcon.Text = value;
        }

        public Icon Icon
        {
            get => windowsFormsTrayIcon.Icon; 
            set => windowsFormsTrayIcon.Icon = value;
        }
        
        public void ShowNotification(string header, string body, ToolTipIcon notificationIcon)
        {
            windowsFormsTrayIcon.ShowBalloonTip(NotificationTimeout, header, body, notificationIcon);
        }

        public void Dispose()
        {
            // Disposing the NotifyIcon removes it from the notification area.
            windowsFormsTrayIcon.Dispose();
        }
    }
}

/*
 * Sets a window's Left and Top from SystemParameters.WorkArea. It guesses which screen edge the
 * taskbar takes from where the work area is cut short, then puts the window Margin pixels in from
 * the matching corner.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Infrastructure.Helpers
{
    /// <summary>
    /// Places ndSync's windows in the corner of the work area next to the notification area (tray).
    /// </summary>
    public static class StartupPositionCalculator
    {
        private const double Margin = 10;

        public static void SetWindowStartupPosition(Window window)
        {
            var workArea = SystemParameters.WorkArea;
            // Before layout, ActualWidth is 0, so the declared Width is used instead.
            var width = double.IsNaN(window.ActualWidth) || window.ActualWidth == 0 ? window.Width : window.ActualWidth;
            var height = double.IsNaN(window.ActualHeight) || window.ActualHeight == 0 ? window.Height : window.ActualHeight;

            // Example: with a work area of 0,0 to 1920x1040 and a 400x300 window, the default case
            // gives Left 1510 and Top 730.
            switch (GetTrayPosition(workArea))
            {
                case TrayPosition.Top:
                    window.Left = workArea.Right - width - Margin;
                    window.Top = workArea.Top + Margin;
                    break;
                case TrayPosition.Left:
                    window.Left = workArea.Left + Margin;
                    window.Top = workArea.Bottom - height - Margin;
                    break;
                default:
                    window.Left = workArea.Right - width - Margin;
                    window.Top = workArea.Bottom - height - Margin;
                    break;
            }
        }

        private static TrayPosition GetTrayPosition(Rect workArea)
        {
            if (workArea.Top > 0)
                return TrayPosition.Top;

            if (workArea.Left > 0)
                return TrayPosition.Left;

            // A work area narrower than the primary screen means the taskbar is on the right;
            // otherwise it is taken to be at the bottom.
            return workArea.Right < SystemParameters.PrimaryScreenWidth ? TrayPosition.Right : TrayPosition.Bottom;
        }
    }
}

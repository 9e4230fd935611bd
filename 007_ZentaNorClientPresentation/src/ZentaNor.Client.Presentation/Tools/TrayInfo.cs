using System.Drawing;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// Where the notification area is: the screen edge of the taskbar and the corner of the taskbar that holds the tray.
    /// </summary>
    public static class TrayInfo
    {
        public static TrayPosition GetTrayPosition()
        {
            return new AppBarInfo().GetTaskBarEdge();
        }

        public static Point GetTrayLocation()
        {
            var appBarInfo = new AppBarInfo();
            var bounds = appBarInfo.GetTaskBarBounds();
            switch (appBarInfo.GetTaskBarEdge())
            {
                case TrayPosition.Left:
                    return new Point(bounds.Right, bounds.Bottom);
                case TrayPosition.Top:
                    return new Point(bounds.Right, bounds.Bottom);
                case TrayPosition.Right:
                    return new Point(bounds.Left, bounds.Bottom);
                default:
                    return new Point(bounds.Right, bounds.Top);
            }
        }
    }
}

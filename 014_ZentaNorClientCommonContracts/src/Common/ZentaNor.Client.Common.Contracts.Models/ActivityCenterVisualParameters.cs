/*
 * Holds the on-screen geometry of an activity center view: height, width, top, left, the maximized
 * flag, the size to restore to, and an optional tab. The constructor sets every value except Tab.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class ActivityCenterVisualParameters
    {
        public ActivityCenterVisualParameters(double height, double width, double top, double left, bool isMaximized, double restoreHeight, double restoreWidth)
        {
            Height = height;
            Width = width;
            Top = top;
            Left = left;
            IsMaximized = isMaximized;
            RestoreHeight = restoreHeight;
            RestoreWidth = restoreWidth;
        }

        public bool IsMaximized { get; set; }

        /// <summary>
        /// RestoreHeight and RestoreWidth are kept apart from Height and Width, and the constructor
        /// requires both pairs even when IsMaximized is false.
        /// </summary>
        public double RestoreHeight { get; set; }

        public double RestoreWidth { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public double Top { get; set; }

        public double Left { get; set; }

        public ActivityCenterTab? Tab { get; set; }
    }
}

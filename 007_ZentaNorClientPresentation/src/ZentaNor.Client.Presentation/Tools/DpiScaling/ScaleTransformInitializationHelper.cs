using System.Windows;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    /// <summary>
    /// Scales a window's content to the DPI of the monitor it is on; a factor of 0 takes the scaling away.
    /// </summary>
    public static class ScaleTransformInitializationHelper
    {
        public static void SetScaleForFrameworkElement(FrameworkElement element, double factorX, double factorY)
        {
            element.LayoutTransform = factorX == 0 || factorY == 0
                ? Transform.Identity
                : new ScaleTransform(factorX, factorY);
        }
    }
}

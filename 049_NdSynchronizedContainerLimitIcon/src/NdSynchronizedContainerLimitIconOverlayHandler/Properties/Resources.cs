// The handler's resources (Visual Studio's Resources.resx, written out as a plain class): the overlay icon is a blank placeholder.
using System.Drawing;

namespace ZentaNor.NdSynchronizedContainerLimitIconOverlayHandler.Properties
{
    internal static class Resources
    {
        internal static Icon ContainerLimitOverlay => Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }
}

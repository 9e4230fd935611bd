// The handler's resources (Visual Studio's Resources.resx, written out as a plain class): the menu icon is a blank placeholder.
using System.Drawing;

namespace ZentaNor.ContainerContextMenuHandler.Properties
{
    internal static class Resources
    {
        internal static string NdSyncActionsContextMenuItemCaption => "ndSync";

        internal static Icon NDSyncIcon16 => Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }
}

/*
 * Compatibility policies for application views, valued 0 to 4, with 0 meaning none.
 */
namespace ZentaNor.Client.Presentation.Windows10Interop
{
    internal enum APPLICATION_VIEW_COMPATIBILITY_POLICY
    {
        AVCP_NONE = 0,
        AVCP_SMALL_SCREEN = 1,
        AVCP_TABLET_SMALL_SCREEN = 2,
        AVCP_VERY_SMALL_SCREEN = 3,
        AVCP_HIGH_SCALE_FACTOR = 4
    }
}

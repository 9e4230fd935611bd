/*
 * Cloak types for application views, valued 0 to 2.
 */
namespace ZentaNor.Client.Presentation.Windows10Interop
{
    internal enum APPLICATION_VIEW_CLOAK_TYPE
    {
        AVCT_NONE = 0,
        AVCT_DEFAULT = 1,
        AVCT_VIRTUAL_DESKTOP = 2
    }
}

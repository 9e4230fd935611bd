/*
 * Mirrors Win32 MONITOR_DPI_TYPE; MDT_Default equals the effective DPI, value 0.
 */
namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    public enum MONITOR_DPI_TYPE
    {
        MDT_Effective_DPI = 0,
        MDT_Angular_DPI = 1,
        MDT_Raw_DPI = 2,
        MDT_Default = MDT_Effective_DPI
    }
}

/*
 * Mirrors the Win32 DPI_AWARENESS values, with -1 marking an invalid awareness.
 */
namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    public enum DPI_AWARENESS
    {
        DPI_AWARENESS_INVALID = -1,
        DPI_AWARENESS_UNAWARE = 0,
        DPI_AWARENESS_SYSTEM_AWARE = 1,
        DPI_AWARENESS_PER_MONITOR_AWARE = 2
    }
}

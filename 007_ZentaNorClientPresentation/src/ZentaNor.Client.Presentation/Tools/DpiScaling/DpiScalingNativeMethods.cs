/*
 * Declares the user32, shcore and gdi32 entry points that read a monitor's DPI and a thread's DPI
 * awareness, and adds two managed helpers. One helper reads a per-user registry value under the
 * desktop settings key. The other switches the calling thread's awareness context and maps the
 * previous context back onto this code's enum, so callers can restore it later.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    /// <summary>
    /// The Windows functions behind per-monitor DPI scaling.
    /// </summary>
    public static class DpiScalingNativeMethods
    {
        public const int DEVICECAP_LOGPIXELSX = 88;
        public const int DEVICECAP_LOGPIXELSY = 90;

        private const string DesktopSettingsKey = @"Control Panel\Desktop";
        private const string CustomScalingValueName = "Win8DpiScaling";

        [DllImport("user32.dll")]
        public static extern IntPtr GetThreadDpiAwarenessContext();

        [DllImport("user32.dll")]
        public static extern DPI_AWARENESS GetAwarenessFromDpiAwarenessContext(IntPtr value);

        [DllImport("user32.dll")]
        private static extern IntPtr SetThreadDpiAwarenessContext(IntPtr dpiContext);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr hmonitor, MONITOR_DPI_TYPE dpiType, ref uint dpiX, ref uint dpiY);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>Gets whether the user set a custom scaling level in the display settings.</summary>
        public static bool CheckCustomScalingIsEnabled()
        {
            // OpenSubKey gives null for a missing key, and the null-conditional turns that case
            // into false.
            using (var key = Registry.CurrentUser.OpenSubKey(DesktopSettingsKey))
            {
                // Only an integer value of exactly 1 counts. A missing value, a value of another
                // type such as a string, or any other number gives false.
                return key?.GetValue(CustomScalingValueName) is int value && value == 1;
            }
        }

        /// <summary>
        /// Sets the DPI awareness of the current thread where Windows supports it (Windows 10 1607 and later) and returns the
        /// previous one; elsewhere nothing changes and the thread counts as unaware.
        /// </summary>
        public static DPI_AWARENESS_CONTEXT SetThreadDpiAwarenessContextIfSupported(DPI_AWARENESS_CONTEXT context)
        {
            try
            {
                // The enum value becomes the handle value as it stands; for example, -4 is passed
                // as an IntPtr of -4. The call returns the thread's previous context.
                var previous = SetThreadDpiAwarenessContext(new IntPtr((int)context));
                // Only system-aware and per-monitor awareness map to contexts of their own. Any
                // other awareness value comes back as unaware.
                switch (GetAwarenessFromDpiAwarenessContext(previous))
                {
                    case DPI_AWARENESS.DPI_AWARENESS_SYSTEM_AWARE:
                        return DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_SYSTEM_AWARE;
                    case DPI_AWARENESS.DPI_AWARENESS_PER_MONITOR_AWARE:
                        return DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE;
                    default:
                        return DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_UNAWARE;
                }
            }
            catch (EntryPointNotFoundException)
            {
                // Only a missing export is caught here; any other exception still reaches the
                // caller.
                return DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_UNAWARE;
            }
        }
    }
}

/*
 * Declares the Win32 entry points and constants that the client uses for file association lookups,
 * process information, window enabling and focus, monitor and window sizing, MSI related-product
 * enumeration, theme detection and a low-level mouse hook. It holds no state, and each member maps
 * directly onto a native export.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The Windows functions that <see cref="ProcessesHelper"/>, ParentProcessUtilities, the window owners, the
    /// tray window's sizing and the name editors' mouse hook call.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Only the values passed to AssocQueryString are declared: no flags, and the executable
        /// that opens a file association.
        /// </summary>
        [Flags]
        public enum AssocF : uint
        {
            AssocfNone = 0
        }

        public enum AssocStr
        {
            AssocstrExecutable = 2
        }

        /// <summary>
        /// pcchOut goes in as the capacity of pszOut in characters and comes back as the length
        /// written or needed; the uint result is an HRESULT, zero on success.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// Returns an NTSTATUS, zero on success; processInformationLength must equal the size of
        /// the ProcessBasicInformation struct passed by ref.
        /// </summary>
        [DllImport("ntdll.dll")]
        public static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// dwFlags decides what is returned when the window lies on no monitor.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        /// <summary>
        /// The cbSize field of MonitorInfo must hold its marshalled size before the call, or the
        /// call fails.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);

        /// <summary>
        /// As with GetMonitorInfo, cbSize of WindowInfo must be filled in before the call.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowInfo(IntPtr hwnd, ref WindowInfo pwi);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);

        /// <summary>
        /// Called with iProductIndex rising from zero until it stops returning success;
        /// lpProductBuf must hold a 38-character product code GUID plus its terminator, so at least
        /// 39 characters.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        public static extern uint MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, StringBuilder lpProductBuf);

        /// <summary>
        /// Hook id of a low-level mouse hook, passed as idHook to SetWindowsHookEx.
        /// </summary>
        public const int WH_MOUSE_LL = 14;

        /// <summary>
        /// WM_LBUTTONDOWN, WM_RBUTTONDOWN and WM_MBUTTONDOWN: the clicks a low-level mouse hook sees.
        /// </summary>
        public static readonly ICollection<IntPtr> MouseClickMessageCodes = new[] { (IntPtr) 0x0201, (IntPtr) 0x0204, (IntPtr) 0x0207 };

        /// <summary>
        /// The MouseHookProc delegate passed here must stay referenced for as long as the hook is
        /// installed, because the native side keeps only a function pointer; SetLastError lets a
        /// zero handle be explained through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, MouseHookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        /// <summary>
        /// A hook procedure passes each event on through this call so that the other hooks in the
        /// chain still see it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Milliseconds allowed between the two clicks of a double click.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetDoubleClickTime();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Each buffer size is given in characters; the result is an HRESULT, zero on success.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        public static extern int GetCurrentThemeName(StringBuilder pszThemeFileName, int dwMaxNameChars, StringBuilder pszColorBuff, int cchMaxColorChars, StringBuilder pszSizeBuff, int cchMaxSizeChars);
    }
}

/*
 * P/Invoke declarations for comctl32 window subclassing. They install a subclass callback on a
 * window, pass messages on to the default procedure, and remove the subclass again.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class SubclassingNativeMethods
    {
        /// <summary>
        /// Keep a reference to the delegate for as long as the subclass is installed, because
        /// native code holds only a function pointer. RemoveWindowSubclass takes that pointer as a
        /// raw IntPtr.
        /// </summary>
        public delegate int Win32SubClassProc(IntPtr hWnd, IntPtr Msg, IntPtr wParam, IntPtr lParam, IntPtr uIdSubclass, IntPtr dwRefData);

        [DllImport("ComCtl32.dll", CharSet = CharSet.Auto)]
        public static extern int SetWindowSubclass(IntPtr hWnd, Win32SubClassProc newProc, IntPtr uIdSubclass, IntPtr dwRefData);

        [DllImport("comctl32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DefSubclassProc(IntPtr hWnd, IntPtr uMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("comctl32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RemoveWindowSubclass(IntPtr hWnd, IntPtr pfnSubclass, IntPtr uIdSubclass);
    }
}

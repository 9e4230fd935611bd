using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.AddIn.Infrastructure
{
    /// <summary>
    /// The keyboard hook procedure that Windows calls for the thread's key messages (WH_KEYBOARD).
    /// </summary>
    public delegate int LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// The Windows functions the add-ins call to hook the keyboard of Office's thread.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why installing the hook failed when
        /// it returns IntPtr.Zero.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool UnhookWindowsHookEx(IntPtr hhk);

        /// <summary>
        /// A hook procedure passes each message on through this so that later hooks in the chain
        /// still receive it.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The high-order bit of the result means the key is down; the low-order bit is its toggle
        /// state.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// Supplies the dwThreadId for a hook limited to the calling thread.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern uint GetCurrentThreadId();
    }
}

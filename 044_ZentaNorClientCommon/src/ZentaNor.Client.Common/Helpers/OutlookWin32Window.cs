using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZentaNor.Client.Common.Helpers
{
    using Reflection = System.Reflection;

    /// <summary>
    /// Provides an IWin32Window implementation to set the parent to the Outlook main inspector window.
    /// Needed because Common dialogs only work in modal mode with an IWin32Window.
    /// </summary>
    public class OutlookWin32Window : IWin32Window
    {
        [DllImport("user32")]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32")]
        public static extern bool SetForegroundWindow(IntPtr hwnd);

        public IntPtr Handle
        {
            get
            {
                return windowHandle;
            }
        }

        private readonly IntPtr windowHandle = IntPtr.Zero;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="windowObject">Outlook window object that exposes a Caption property.</param>
        public OutlookWin32Window(object windowObject)
        {
            // Late-bound lookup, so any window object with a Caption property works. A null object
            // or a null caption throws here.
            var objWindowCaption = windowObject.GetType().InvokeMember("Caption", Reflection.BindingFlags.GetProperty, null, windowObject, null); //try to get window caption from the Inspector object
            var windowCaption = objWindowCaption.ToString();

            // Matches on window class and exact caption. If no window matches, the handle stays
            // IntPtr.Zero.
            windowHandle = FindWindow("rctrl_renwnd32" + '\0', windowCaption);
        }
    }
}

/*
 * Wraps an Outlook window object as an IWin32Window, reading its Caption by late binding and
 * finding the native handle by class name and title.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using System.Reflection;

namespace ZentaNor.Client.OutlookAddIn.InspectorWrappers
{
    internal class OutlookWin32Window : IWin32Window {
        [DllImport("user32", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        
        public IntPtr Handle {
            get { return windowHandle; }
        }

        private readonly IntPtr windowHandle = IntPtr.Zero;
        public OutlookWin32Window(object windowObject) {
            string windowTitle = windowObject.GetType().InvokeMember("Caption",
                BindingFlags.GetProperty, null, windowObject, null).ToString();
            // FindWindow returns zero when no window matches, and Handle then stays zero.
            this.windowHandle = FindWindow(@"rctrl_renwnd32", windowTitle);
        }
    }
}

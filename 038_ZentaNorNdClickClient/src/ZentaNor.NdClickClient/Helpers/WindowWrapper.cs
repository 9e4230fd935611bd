/*
 * Presents a raw window handle as an IWin32Window so a WinForms dialog can use that window as its
 * owner.
 */
using System;
using System.Windows.Forms;

namespace ZentaNor.NdClickClient.Helpers
{
    public class WindowWrapper : IWin32Window
    {
        private readonly IntPtr hwnd;

        public WindowWrapper(IntPtr hwnd)
        {
            this.hwnd = hwnd;
        }

        public IntPtr Handle
        {
            get { return hwnd; }
        }
    }
}

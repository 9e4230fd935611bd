/*
 * Declares the mouse hook callback signature: int code, two pointer-sized arguments, int result.
 */
using System;
using System.Windows;
using ZentaNor.Client.Presentation;

namespace ZentaNor.Client.Presentation
{
    public delegate int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam);
}

/*
 * Shows message boxes while the calling thread is switched to per-monitor DPI awareness, then
 * restores the thread's earlier awareness context. Each of the three Show overloads wraps the
 * matching base call in try/finally. The context returned by the switch is kept and set back
 * afterwards, even when the base call throws. CreateMessageBoxWindow builds the dialog window,
 * sets its owner when one is given, and attaches a per-monitor DPI behavior to it.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.Tools.DpiScaling;
using ZentaNor.Client.Presentation.Views;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// MessageBoxHelper setting DpiAwarenes.PerMonitorAware for Outlook
    /// </summary>
    public class OutlookMessageBoxHelper : MessageBoxHelper
    {
        public override MessageBoxResult Show(Window owner, string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false, bool useOwnerWindow = false)
        {
            // If the switch call itself throws, previous is still unaware, so the finally block
            // sets the thread to unaware rather than to its earlier context.
            var previous = DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_UNAWARE;

            try
            {
                // The return value is the context that was in force before the switch, kept so the
                // finally block can restore it.
                previous = DpiScalingNativeMethods.SetThreadDpiAwarenessContextIfSupported(DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE);

                return base.Show(owner, messageBoxText, caption, button, icon, defautResult, isTopMost, useOwnerWindow);
            }
            finally
            {
               // Restoring here keeps the change scoped to this call, so later code on the same
               // thread is not left per-monitor aware after an exception.
               DpiScalingNativeMethods.SetThreadDpiAwarenessContextIfSupported(previous);
            }
        }

        /// <summary>
        /// Same save, switch and restore sequence, for WinForms owners.
        /// </summary>
        public override MessageBoxResult Show(System.Windows.Forms.IWin32Window owner, string message, string caption, MessageBoxButton button,
            System.Windows.MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None)
        {
            var previous = DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_UNAWARE;

            try
            {
                previous = DpiScalingNativeMethods.SetThreadDpiAwarenessContextIfSupported(DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE);

                return base.Show(owner, message, caption, button, messageBoxImage, defautResult);
            }
            finally
            {
                DpiScalingNativeMethods.SetThreadDpiAwarenessContextIfSupported(previous);
            }
        }

        /// <summary>
        /// Same sequence for a raw window handle, which is passed to base unchanged, including
        /// null.
        /// </summary>
        public override MessageBoxResult Show(IntPtr? parentHandler, string messageBoxText, string caption = "",
            MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false)
        {
            var previous = DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_UNAWARE;

            try
            {
                previous = DpiScalingNativeMethods.SetThreadDpiAwarenessContextIfSupported(DPI_AWARENESS_CONTEXT.DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE);

                return base.Show(parentHandler, messageBoxText, caption, button, icon, defautResult, isTopMost);
            }
            finally
            {
                 DpiScalingNativeMethods.SetThreadDpiAwarenessContextIfSupported(previous);
            }
        }

        protected override MessageBoxWindow CreateMessageBoxWindow(string messageBoxText, MessageBoxImage icon, Window owner)
        {
            var window = new MessageBoxWindow(icon, messageBoxText);

            // With a null owner, Owner is left unset and the window has no owner.
            if (owner != null)
                window.Owner = owner;

            // Fix monitorDPI
            Interaction.GetBehaviors(window).Add(new WindowPerMonitorDpiBehavior());

            return window;
        }
    }
}

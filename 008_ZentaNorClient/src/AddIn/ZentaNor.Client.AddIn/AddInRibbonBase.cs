/*
 * Base for an add-in's ribbon that Office loads through IRibbonExtensibility: the derived class
 * supplies the ribbon XML, often from GetRibbonResourceText, and Office hands back its ribbon in
 * OnLoad, which is kept for InvalidateControl. As dialog factory, every dialog and message box
 * runs through the dispatcher captured at construction. A stack of open dialogs makes each new
 * window owned by the one on top, or by the Office main window when none is open, so nested
 * dialogs stay above each other; singleton dialogs reuse an open window of the same type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Office.Core;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Extensibility;
using ZentaNor.IoC.Interfaces;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The ribbon of an add-in (a document application or Outlook): the derived ribbon builds the add-in's container in the
    /// container it is given; the ribbon keeps Office's ribbon to invalidate its controls, sets the add-in's culture, and is the
    /// add-in's dialog factory, which shows its windows over the Office window.
    /// </summary>
    [ComVisible(true)]
    public abstract class AddInRibbonBase : IRibbonExtensibility, IWindowHandleProvider, IDialogFactory
    {
        protected readonly IInjectionContainer injectionContainerWrapper;

        /// <summary>
        /// Open dialogs with the innermost on top; it decides the owner of new windows and message
        /// boxes.
        /// </summary>
        private readonly Stack<Window> activeDialogs = new Stack<Window>();
        /// <summary>
        /// Captured at construction, so the ribbon must be made on the UI thread; calls from other
        /// threads block until the dialog on that thread closes.
        /// </summary>
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private IRibbonUI ribbonUI;

        protected AddInRibbonBase(IInjectionContainer container)
        {
            injectionContainerWrapper = container;
        }

        public IExceptionLogger ExceptionLogger { get; set; }

        public IEventStream GlobalEvents { get; set; }

        public void SetCultureFromSettings()
            => injectionContainerWrapper.Resolve<IResourceCultureManager>().SetCultureFromSettings();

        public abstract string GetCustomUI(string RibbonID);

        public void OnLoad(IRibbonUI ribbonUI)
        {
            // Null until Office calls OnLoad, so InvalidateControl before then does nothing.
            this.ribbonUI = ribbonUI;
            Load(ribbonUI);
        }

        protected virtual void Load(IRibbonUI ribbonUI)
        {
        }

        protected virtual void InvalidateControl(string id)
            => ribbonUI?.InvalidateControl(id);

        /// <summary>Reads the ribbon XML from the assembly's resources.</summary>
        protected string GetRibbonResourceText(string resourceName)
        {
            using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream(resourceName)))
            {
                return reader.ReadToEnd();
            }
        }

        #region IWindowHandleProvider, IDialogFactory

        /// <summary>
        /// The Office process's main window; the handle is zero when the process has no main
        /// window.
        /// </summary>
        public IntPtr GetMainWindowHandle()
            => Process.GetCurrentProcess().MainWindowHandle;

        public bool? ShowDialog<T>(object viewModel, bool isSingleton = false) where T : Window
            => ShowDialog<T>(GetMainWindowHandle(), viewModel, isSingleton);

        public bool? ShowDialog<T>(IntPtr? parentWindowHandle, object viewModel, bool isSingleton = false) where T : Window
            => dispatcher.Invoke(() =>
            {
                // For a singleton an open window of type T is brought forward and null is returned
                // instead of a dialog result.
                var existingWindow = isSingleton ? activeDialogs.OfType<T>().FirstOrDefault() : null;
                if (existingWindow != null)
                {
                    existingWindow.Activate();
                    return null;
                }

                var window = injectionContainerWrapper.Resolve<T>();
                // A new window is owned by the top dialog so it stays above it; only with no open
                // dialog does the given handle become its owner.
                if (activeDialogs.Any())
                {
                    window.Owner = activeDialogs.Peek();
                }
                else if (parentWindowHandle.HasValue)
                {
                    new WindowInteropHelper(window).Owner = parentWindowHandle.Value;
                }

                // Pushed before showing, since ShowDialog blocks; dialogs opened from inside this
                // one see it as their owner.
                activeDialogs.Push(window);
                try
                {
                    // The wrapper is disposed once the window has closed, whatever the result.
                    using (var dialogWrapper = new DialogWrapper<T>(window, injectionContainerWrapper))
                    {
                        return dialogWrapper.ShowDialog(viewModel);
                    }
                }
                finally
                {
                    // Popped in finally, so a failing dialog does not stay on the stack as owner
                    // of later windows.
                    activeDialogs.Pop();
                }
            });

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false)
            => dispatcher.Invoke(() => activeDialogs.Any()
                ? MessageBoxHelper.Show(activeDialogs.Peek(), messageBoxText, caption, button, icon, defautResult, isTopMost)
                : MessageBoxHelper.Show(GetMainWindowHandle(), messageBoxText, caption, button, icon, defautResult, isTopMost));

        public MessageBoxResult ShowMessageBoxWithOwner(IWin32Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None)
            => dispatcher.Invoke(() => MessageBoxHelper.Show(owner, message, caption, button, messageBoxImage, defautResult));

        /// <summary>
        /// True while any dialog shown through this factory is open.
        /// </summary>
        public bool HasActiveDialog()
            => activeDialogs.Any();

        /// <summary>
        /// Resolved from the container on each use.
        /// </summary>
        private IMessageBoxHelper MessageBoxHelper => injectionContainerWrapper.Resolve<IMessageBoxHelper>();

        #endregion IWindowHandleProvider, IDialogFactory
    }
}

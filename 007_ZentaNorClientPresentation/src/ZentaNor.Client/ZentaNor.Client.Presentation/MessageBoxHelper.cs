using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Views;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace ZentaNor.Client.Presentation
{
    /// <summary>
    /// Shows the themed MessageBoxWindow as a modal dialog. Every overload ends in
    /// ShowMessageBoxWindowInternal, and they differ only in how the owner is chosen.
    /// </summary>
    public class MessageBoxHelper : IMessageBoxHelper
    {
        /// <summary>
        /// Loaded once per process by the static constructor. It stays null if loading fails, and
        /// the box then keeps its own style.
        /// </summary>
        private static Style defaultStyle;
        private const string MESSAGE_BOX_GENERIC_STYLE = "pack://application:,,,/ZentaNor;component/Themes/Generic.xaml";
        private const string MESSAGE_BOX_GENERIC_STYLE_KEY = "XceedWpfToolkitMessageBoxWithNdLogo";
        private const string URI_SCHEME_PACK = "pack";

        static MessageBoxHelper()
        {
            // Pack URI scheme is registered lazily in System.Windows.Application startup. 
            // System.Uri class keeps cache of scheme strings and corresponding factory methods and doesn't allow
            // any more changes to be made to the cache after its first use.
            // This is fix to be able to load the BaseForm resources into Windows Forms applications!!!
            if (UriParser.IsKnownScheme(URI_SCHEME_PACK) == false)
            {
                // Constructing any FrameworkElement runs WPF's initialization, which registers the
                // pack scheme before the Uri below is parsed. The instance itself is not used.
                var initAll = new System.Windows.FrameworkElement();
            }

            // Failures are swallowed so the type initializer never throws. A throw there would
            // make every later use of this class fail with TypeInitializationException.
            try
            {
                ResourceDictionary styleResources = new() { Source = new Uri(MESSAGE_BOX_GENERIC_STYLE) };
                defaultStyle = styleResources[MESSAGE_BOX_GENERIC_STYLE_KEY] as Style;
            }
            catch { }
        }
        /// <summary>
        /// With useOwnerWindow the WPF window is set as owner directly. Otherwise its HWND is used,
        /// which is zero when owner is null but an Application exists. With neither, the process
        /// main window becomes the owner.
        /// </summary>
        public virtual MessageBoxResult Show(Window owner, string messageBoxText, string caption = "",
            MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false, bool useOwnerWindow = false)
        {
            if (owner != null || System.Windows.Application.Current != null)
            {
                if (useOwnerWindow)
                    return ShowMessageBoxWindow(owner, messageBoxText, caption, button, icon, defautResult, defaultStyle, isTopMost);
                else
                {
                    IntPtr handle = IntPtr.Zero;
                    if (owner != null)
                    {
                        WindowInteropHelper windowInteropHelper = new(owner);
                        // This is zero while the owner window has not been shown yet.
                        handle = windowInteropHelper.Handle;
                    }
                    return ShowMessageBoxWindow(handle, messageBoxText, caption, button, icon, defautResult, defaultStyle, isTopMost);
                }
            }

            // Without an owner or a WPF Application, the process main window is used so the box is
            // not left without an owner.
            return ShowMessageBoxWindow(Process.GetCurrentProcess().MainWindowHandle,
                messageBoxText, caption, button, icon, defautResult, defaultStyle, isTopMost);
        }

        public virtual MessageBoxResult Show(System.Windows.Forms.IWin32Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage,
            MessageBoxResult defautResult = MessageBoxResult.None)
        {
            // owner must not be null, since its Handle is read directly.
            return ShowMessageBoxWindow(owner.Handle, message, caption, button, messageBoxImage, defautResult, defaultStyle);
        }

        public virtual MessageBoxResult Show(IntPtr? parentHandler, string messageBoxText, string caption = "",
            MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false)
        {
            // It is important that the message box always have an owner; otherwise it will remain hidden in the
            // background if a user clicks outside of the Outlook Inspector window and Outlook is focused. 
            // When using a Visual Studio VSTO project all COM objects are captured in a special way.
            // Any (owner ?? new WindowWrapper()) code will always use an owner because of a capture.
            // Unfortunately COM objects are not captured in a Visual Studio Add-ins and the behavior of
            // ZentaNor.Decorators.Presentation.MessageBoxHelper.Show(...) is unpredictable. 
            // Because of that we have started using 'parentHandler'.
            // If ParentHandle is set (valid), that handle will be used as an owner, otherwise our main window handle.
            IntPtr handle;
            // IsWindow rejects handles of windows that have been destroyed, so a stale handle
            // falls back to the main window.
            if (parentHandler.HasValue && NativeMethods.IsWindow(parentHandler.Value))
                handle = parentHandler.Value;
            else
                handle = Process.GetCurrentProcess().MainWindowHandle;

            return ShowMessageBoxWindow(handle, messageBoxText, caption, button, icon, defautResult, defaultStyle, isTopMost);
        }

        /// <summary>
        /// A null owner leaves Owner unset so a native owner can be attached instead.
        /// </summary>
        protected virtual MessageBoxWindow CreateMessageBoxWindow(string messageBoxText, MessageBoxImage icon, Window owner)
        {
            MessageBoxWindow messageBoxWindow = new(icon, messageBoxText);

            if (owner != null)
                messageBoxWindow.Owner = owner;
            return messageBoxWindow;
        }

        private MessageBoxResult ShowMessageBoxWindow(IntPtr handle, string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
       MessageBoxResult defautResult = MessageBoxResult.None, Style messageBoxStyle = null, bool isTopMost = false)
        {
            MessageBoxWindow messageBoxWindow = CreateMessageBoxWindow(messageBoxText, icon, null);
            // The native owner is attached before ShowDialog, which ties the WPF box to a Win32 or
            // WinForms parent window.
            WindowInteropHelper helper = new(messageBoxWindow)
            {
                Owner = handle
            };

            return ShowMessageBoxWindowInternal(messageBoxWindow, messageBoxText, caption, button, icon, defautResult, messageBoxStyle, isTopMost);
        }

        private MessageBoxResult ShowMessageBoxWindow(Window owner, string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defautResult = MessageBoxResult.None, Style messageBoxStyle = null, bool isTopMost = false)
        {
            MessageBoxWindow messageBoxWindow = CreateMessageBoxWindow(messageBoxText, icon, owner);
            return ShowMessageBoxWindowInternal(messageBoxWindow, messageBoxText, caption, button, icon, defautResult, messageBoxStyle, isTopMost);
        }

        private MessageBoxResult ShowMessageBoxWindowInternal(MessageBoxWindow messageBoxWindow, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
            MessageBoxResult defautResult, Style messageBoxStyle, bool isTopMost)
        {
            // A null style keeps the control's own style.
            if (messageBoxStyle != null)
                messageBoxWindow.MessageBoxInstance.Style = messageBoxStyle;
            messageBoxWindow.MessageBoxInstance.ShowMessageBox(messageBoxText, caption, button, icon, defautResult);
            messageBoxWindow.Topmost = isTopMost;
            // Blocks until the box closes, so the result read below is the user's final choice.
            messageBoxWindow.ShowDialog();
            return messageBoxWindow.MessageBoxInstance.MessageBoxResult;
        }
    }
}

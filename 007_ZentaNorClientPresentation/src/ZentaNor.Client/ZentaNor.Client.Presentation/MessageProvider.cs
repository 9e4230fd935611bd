/*
 * Turns simple calls into dialogs shown through the injected dialog factory. Message boxes and
 * confirmations go straight to the factory's message-box methods. Error reports first build a view
 * model, mostly from services resolved from the container at call time, and then ask the factory
 * to show a given window type. Two error calls can be skipped when no dialog is active, unless the
 * protected IsExtensibility flag is set.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using System;
using System.Windows;
using System.Windows.Forms;

namespace ZentaNor.Client.Presentation
{
    public class MessageProvider : IMessageProvider
    {
        private readonly IDialogFactory dialogFactory;
        private readonly IInjectionContainer container;

        public MessageProvider(IDialogFactory dialogFactory, IInjectionContainer container)
        {
            this.dialogFactory = dialogFactory;
            this.container = container;
        }

        public void ShowInformation(string text, bool isTopMost = false)
        {
            // Information boxes use the localized caption resource, a single OK button, the
            // Asterisk icon and no default result.
            dialogFactory.ShowMessageBox(text, Resources.InformationCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.None, isTopMost);
        }

        public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None)
        {
            return dialogFactory.ShowMessageBox(message, caption, button, messageBoxImage, defautResult);
        }

        public MessageBoxResult ShowMessageBoxWithOwner(IWin32Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None)
        {
            // The Windows Forms owner is forwarded unchanged to the factory.
            return dialogFactory.ShowMessageBoxWithOwner(owner, message, caption, button, messageBoxImage, defautResult);
        }

        public void ShowError(Exception e)
        {
            // The error view model wraps a resizable-dialog view model freshly resolved from the
            // container, and the exception is set before the window is shown.
            ErrorViewModel model = new(container.Resolve<ResizableDialogViewModel>());
            model.SetException(e);
            dialogFactory.ShowDialog<ErrorWindow>(model);
        }

        public void ShowError(string text, bool showOnlyIfActiveDialog = false, bool isTopMost = false)
        {
            // The call returns without showing anything only when all three hold: the caller asked
            // for it, IsExtensibility is false, and the factory reports no active dialog. For
            // example, (true, flag false, no dialog) shows nothing.
            if (showOnlyIfActiveDialog && !IsExtensibility && !dialogFactory.HasActiveDialog())
                return;
            DocumentErrorMessageViewModel model = new
                (container.Resolve<IProcessesHelper>(),
                container.Resolve<IExceptionLogger>(),
                container.Resolve<ILocalFoldersAccessSettings>(),
                text);

            model.IsTopMostWindow = isTopMost;
            dialogFactory.ShowDialog<DocumentErrorMessageWindow>(model);
        }

        public void ShowError(NotifyStatusModel model)
        {
            DocumentErrorMessageViewModel dialogModel = new
                (container.Resolve<IProcessesHelper>(),
                container.Resolve<IExceptionLogger>(),
                container.Resolve<ILocalFoldersAccessSettings>(),
                model);
            dialogFactory.ShowDialog<DocumentErrorMessageWindow>(dialogModel);
        }

        public void ShowError(NotifyStatusModel model, IntPtr? parentWindowHandle)
        {
            DocumentErrorMessageViewModel dialogModel = new
                (container.Resolve<IProcessesHelper>(),
                container.Resolve<IExceptionLogger>(),
                container.Resolve<ILocalFoldersAccessSettings>(),
                model);
            // This works like the overload above, except that the optional handle also goes to the
            // factory, which uses it to place the window; a null value is passed on as is.
            dialogFactory.ShowDialog<DocumentErrorMessageWindow>(parentWindowHandle, dialogModel);
        }

        public void ShowErrorWithReportLink(string message, bool showOnlyIfActiveDialog = false)
        {
            if (showOnlyIfActiveDialog && !IsExtensibility && !dialogFactory.HasActiveDialog())
                return;

            // Unlike the error view models above, this one receives the factory and the container
            // themselves rather than services resolved from them.
            MessageBoxWithReportWindowViewModel model = new(dialogFactory, container)
            {
                Message = message
            };

            dialogFactory.ShowDialog<MessageBoxWithReportWindow>(model);
        }

        public bool ShowConfirmation(string text, string title, MessageBoxResult defaultMessageBoxResult, bool isTopMost = false)
        {
            // The box has Yes and No buttons and an Exclamation icon. The method returns true only
            // for Yes; any other result gives false.
            return dialogFactory
                .ShowMessageBox(text, title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, defaultMessageBoxResult, isTopMost) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// This class never sets it, so it stays false unless a subclass changes it. When it is
        /// true, the active-dialog check in ShowError and ShowErrorWithReportLink is bypassed.
        /// </summary>
        protected bool IsExtensibility { get; set; }
    }
}

/*
 * View model for a custom message box dialog. The constructor logs the message text and fills in
 * the caption, text and icon. It sets OK/Cancel visibility from the button kind and wires both
 * buttons to one handler that records Result, optionally runs the "do not show again" callback,
 * and closes the dialog. A separate link command runs an optional callback and can also close the
 * dialog. Only four icon kinds and only the OK and OKCancel button kinds are accepted; any other
 * value makes the constructor throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels
{
    public class NdSyncMessageBoxViewModel : DialogReactiveObject
    {
        public NdSyncMessageBoxViewModel(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon,
            IExceptionLogger exceptionLogger,
            IActionLogger actionLogger,
            Action doNotShowThisMessageAgainCheckedAction = null,
            Action linkCommandHandler = null,
            bool closeOnLinkRedirect = false)
        {
            // Logging comes before validation, so the text is logged even when an unsupported icon
            // or button kind makes the constructor throw afterwards.
            actionLogger.Log(ActionTextHelper.UserActionBoxWindowsMessage, messageBoxText);

            MessageText = messageBoxText;
            MessageCaption = caption;
            MessageImageSource = GetImage(icon);
            SetButtonsVisibility(button);
            OkCommand = ReactiveCommand.Create();
            CancelCommand = ReactiveCommand.Create();

            // The checkbox is shown only when a callback exists, which keeps a checked box from
            // ever lacking an action to run.
            DoNotShowThisMessageAnymoreCheckBoxVisibility = doNotShowThisMessageAgainCheckedAction == null
                ? Visibility.Collapsed
                : Visibility.Visible;

            // OK is mapped to true and Cancel to false, so a single subscriber handles both
            // buttons. Failures inside it go to exceptionLogger.
            OkCommand.Select(_ => true).Merge(CancelCommand.Select(_ => false))
                .SubscribeSafe(isOkPressed =>
                {
                    Result = isOkPressed ? MessageBoxResult.OK : MessageBoxResult.Cancel;

                    // The callback runs only on OK. Pressing Cancel ignores the checkbox even when
                    // it is checked.
                    if (isOkPressed && DoNotShowThisMessageAnymoreChecked)
                    {
                        doNotShowThisMessageAgainCheckedAction.NullCheck(action => action());
                    }

                    // If no close command has been assigned, Result is still set but the dialog is
                    // not closed from here.
                    CloseDialogCommand?.Execute(null);
                }, exceptionLogger);

            // Closing through the link does not touch Result, so it stays at the enum default,
            // MessageBoxResult.None.
            LinkCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(
                _ =>
                {
                    linkCommandHandler?.Invoke();

                    if (closeOnLinkRedirect)
                    {
                        CloseDialogCommand?.Execute(null);
                    }
                }, exceptionLogger);
        }

        /// <summary>
        /// MessageBoxImage has aliases with the same values: Error and Stop equal Hand, Information
        /// equals Asterisk, and Warning equals Exclamation. Passing MessageBoxImage.Error therefore
        /// finds the Hand entry.
        /// </summary>
        private static readonly Dictionary<MessageBoxImage, string> ImageUris = new Dictionary<MessageBoxImage, string>
        {
            [MessageBoxImage.Hand] = "pack://application:,,,/ZentaNor;component/Images/MessageBoxImages/Error48.png",
            [MessageBoxImage.Asterisk] = "pack://application:,,,/ZentaNor;component/Images/MessageBoxImages/Information48.png",
            [MessageBoxImage.Question] = "pack://application:,,,/ZentaNor;component/Images/MessageBoxImages/Question48.png",
            [MessageBoxImage.Exclamation] = "pack://application:,,,/ZentaNor;component/Images/MessageBoxImages/Warning48.png"
        };

        public string MessageCaption { get; set; }
        public string MessageText { get; set; }
        public BitmapSource MessageImageSource { get; set; }
        public Visibility OkButtonVisibility { get; set; }
        public Visibility CancelButtonVisibility { get; set; }
        public Visibility DoNotShowThisMessageAnymoreCheckBoxVisibility { get; set; }
        public ReactiveCommand<object> OkCommand { get; set; }
        public ReactiveCommand<object> CancelCommand { get; set; }
        public ReactiveCommand<object> LinkCommand { get; }
        public MessageBoxResult Result { get; private set; }
        public bool DoNotShowThisMessageAnymoreChecked { get; set; }


        private BitmapImage GetImage(MessageBoxImage key)
        {
            if (ImageUris.TryGetValue(key, out var imageUri))
            {
                var image = new BitmapImage(new Uri(imageUri));
                // Freezing makes the bitmap immutable and lets it be used from threads other than
                // the one that created it.
                image.Freeze();
                return image;
            }

            // This is reached for MessageBoxImage.None, which has no entry in ImageUris.
            throw new ArgumentException("NdSyncMessageBox does not support this icon type!");
        }

        private void SetButtonsVisibility(MessageBoxButton button)
        {
            // YesNo and YesNoCancel fall through to the default case and throw.
            switch (button)
            {
                case MessageBoxButton.OK:
                    OkButtonVisibility = Visibility.Visible;
                    CancelButtonVisibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    OkButtonVisibility = Visibility.Visible;
                    CancelButtonVisibility = Visibility.Visible;
                    break;
                default:
                    throw new ArgumentException("NdSyncMessageBox does not support this button type!");
            }
        }
    }
}

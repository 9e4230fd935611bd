/*
 * View model for an error dialog. SetException sets a fixed headline from resources and builds a
 * detail text from the distinct messages in the exception chain, then the outer exception's type
 * name and stack trace. The Copy command puts that detail text on the clipboard, prefixed with the
 * app domain name and the current time. The constructor initializes the shared resizable dialog
 * model with this view model's runtime type.
 */
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Windows;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ErrorViewModel : ReactiveObject
    {
        private const string DETAILS_FORMAT = "{0}\r\n\r\n{1}\r\n{2}";
        private const string CLIPBOARD_FORMAT = "Application: {0}\r\nDate: {1}\r\n{2}";

        private string message;
        private string detailMessage;

        public ErrorViewModel(ResizableDialogViewModel resizableDialogViewModel)
        {
            Copy = ReactiveCommandHelper.CreateSyncCommand(_ => CopyToClipborad());
            ResizableDialogViewModel = resizableDialogViewModel;
            ResizableDialogViewModel.Initialize(GetType());
        }

        void CopyToClipborad()
        {
            Clipboard.SetText(string.Format(CLIPBOARD_FORMAT, AppDomain.CurrentDomain.FriendlyName, DateTime.Now, DetailMessage), TextDataFormat.Text);
        }


        /// <summary>
        /// Walks depth-first. An AggregateException adds only its inner exceptions' messages, not
        /// its own Message. Any other exception yields its message, then those of its inner chain.
        /// </summary>
        IEnumerable<string> GetMessages(Exception e)
        {
            var aggregateException = e as AggregateException;
            if (aggregateException != null)
                foreach (string message in aggregateException.InnerExceptions.SelectMany(GetMessages))
                    yield return message;
            else
            {
                yield return e.Message;
                if (e.InnerException != null)
                    foreach (string message in GetMessages(e.InnerException))
                        yield return message;
            }
        }

        public void SetException(Exception e)
        {
            Message = Resources.ErrorMessage;
            // Distinct drops messages repeated along the chain. The stack trace is empty if the
            // exception was never thrown.
            DetailMessage = string.Format(DETAILS_FORMAT, string.Join(Environment.NewLine, GetMessages(e).Distinct()), e.GetType().FullName, e.StackTrace);
        }

        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }
        public string Message { get => message; set => this.RaiseAndSetIfChanged(ref message, value); }
        public string DetailMessage { get => detailMessage; set => this.RaiseAndSetIfChanged(ref detailMessage, value); }
        public ICommand Copy { get; set; }
    }
}

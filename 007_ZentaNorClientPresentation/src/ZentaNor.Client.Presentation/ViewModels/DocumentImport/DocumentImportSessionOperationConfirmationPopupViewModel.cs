/*
 * Drives a confirmation popup for a document import session. ShowPopup fills in the texts, stores
 * the session id and two callbacks, then makes the popup visible. The Confirm and Reject commands
 * each hide the popup, call the matching callback with the stored session id, and then clear all
 * popup data. ForceClosePopup hides and clears the popup without calling either callback. Both
 * command subscriptions report errors through the exception logger and are disposed together with
 * the view model.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class DocumentImportSessionOperationConfirmationPopupViewModel : ViewModelReactiveObject
    {
        private bool isPopupVisible;
        private string title;
        private string text;
        private string rejectButtonText;
        private string confirmButtonText;

        /// <summary>
        /// These callbacks are set only by ShowPopup and are null between popups, so a command
        /// fired with no popup shown only hides the popup.
        /// </summary>
        private Action<Guid> confirmAction;
        private Action<Guid> rejectAction;

        public DocumentImportSessionOperationConfirmationPopupViewModel(IExceptionLogger exceptionLogger)
        {
            RejectCommand = ReactiveCommand.Create();
            RejectCommand
                .SubscribeUISafe(_ => RejectPopup(), exceptionLogger)
                .DisposeWith(this);

            ConfirmCommand = ReactiveCommand.Create();
            ConfirmCommand
                .SubscribeUISafe(_ => ConfirmPopup(), exceptionLogger)
                .DisposeWith(this);
        }

        public Guid SessionId { get; private set; }

        public bool IsPopupVisible
        {
            get => isPopupVisible;
            private set => this.RaiseAndSetIfChanged(ref isPopupVisible, value);
        }
        
        public string Title
        {
            get => title;
            private set => this.RaiseAndSetIfChanged(ref title, value);
        }

        public string Text
        {
            get => text;
            private set => this.RaiseAndSetIfChanged(ref text, value);
        }
        public string RejectButtonText
        {
            get => rejectButtonText;
            private set => this.RaiseAndSetIfChanged(ref rejectButtonText, value);
        }
        
        public string ConfirmButtonText
        {
            get => confirmButtonText;
            private set => this.RaiseAndSetIfChanged(ref confirmButtonText, value);
        }

        public IReactiveCommand<object> RejectCommand { get; }
        public IReactiveCommand<object> ConfirmCommand { get; }

        /// <summary>
        /// Calling this while a popup is already visible replaces its texts and callbacks, and the
        /// earlier callbacks are dropped without being called.
        /// </summary>
        public void ShowPopup(Guid sessionId, string title, string text, string rejectButtonText, string confirmButtonText, Action<Guid> confirmAction, Action<Guid> rejectAction)
        {
            SessionId = sessionId;
            Title = title;
            Text = text;
            RejectButtonText = rejectButtonText;
            ConfirmButtonText = confirmButtonText;

            IsPopupVisible = true;

            this.confirmAction = confirmAction;
            this.rejectAction = rejectAction;
        }

        /// <summary>
        /// Neither callback runs here, so the session is closed without a confirm or reject
        /// decision reaching the caller.
        /// </summary>
        public void ForceClosePopup()
        {
            ClearPopupData();

            confirmAction = null;
            rejectAction = null;

            IsPopupVisible = false;
        }

        private void ClearPopupData()
        {
            confirmAction = null;
            rejectAction = null;

            SessionId = Guid.Empty;
            Title = Text = RejectButtonText = ConfirmButtonText = string.Empty;
        }

        /// <summary>
        /// ClearPopupData runs only after the callback, so the callback still receives this popup's
        /// SessionId and not Guid.Empty.
        /// </summary>
        private void ConfirmPopup()
        {
            IsPopupVisible = false;
            // The null-conditional call covers a popup that has already been cleared, for example
            // by ForceClosePopup.
            confirmAction?.Invoke(SessionId);
            ClearPopupData();
        }

        private void RejectPopup()
        {
            IsPopupVisible = false;
            rejectAction?.Invoke(SessionId);
            ClearPopupData();
        }
    }
}

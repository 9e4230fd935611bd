/*
 * Drives a dialog that locks one document with a comment. Refresh must be called before each
 * showing: it sets the document, clears the comment and resets Result to Cancelled. LockCommand
 * sends the lock through the service adapter, stores the server's answer as Result and closes the
 * dialog with true. CancelCommand closes it with false and leaves Result as Refresh set it.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The dialog that locks a document with a comment; its result is the server's answer, or Cancelled.
    /// </summary>
    public class LockDocumentDialogViewModel : DialogReactiveObject
    {
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private string documentId;
        private string comment;

        public LockDocumentDialogViewModel(IEchoingServiceAdapter echoingServiceAdapter, IExceptionLogger exceptionLogger)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;

            LockCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ =>
                {
                    // The call is synchronous, so the dialog closes only after the server has
                    // answered; if Lock throws, the close line is never reached.
                    Result = echoingServiceAdapter.Lock(documentId, Comment);
                    CloseDialogCommand?.Execute(true);
                }, exceptionLogger);

            CancelCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => CloseDialogCommand?.Execute(false), exceptionLogger);
        }

        public string Comment
        {
            get => comment;
            set => this.RaiseAndSetIfChanged(ref comment, value);
        }

        public OperationResult Result { get; private set; }

        public IReactiveCommand<object> LockCommand { get; }

        public IReactiveCommand<object> CancelCommand { get; }

        /// <summary>Starts the dialog over for the document: no comment, and Cancelled unless it is locked.</summary>
        public void Refresh(string documentId)
        {
            this.documentId = documentId;
            Comment = string.Empty;
            // Until LockCommand runs, a caller reading Result sees Cancelled.
            Result = new OperationResult(null, OperationStatus.Cancelled);
        }
    }
}

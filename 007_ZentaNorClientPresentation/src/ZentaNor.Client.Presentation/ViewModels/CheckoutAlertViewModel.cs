/*
 * Asks the user how to open a document that another user has checked out. Init fills the message
 * and enables the force option, then the dialog is shown. Either command records the choice in
 * CheckoutAction before closing the dialog, so the caller reads it after the dialog returns.
 */
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The alert shown when the document to open is checked out to another user: the user opens it read-only, or, as an
    /// administrator of the document, checks it in by force and checks it out; <see cref="CheckoutAction"/> tells the choice.
    /// </summary>
    public class CheckoutAlertViewModel : DialogReactiveObject
    {
        private string message;
        private bool canForceCheckin;
        private bool isTopMost;

        public CheckoutAlertViewModel()
        {
            OpenReadOnlyCommand = ReactiveCommand.Create().OnExecuteCompleted(_ => Close(ObtainDocumentMode.ReadOnly));
            // The command can execute only while CanForceCheckin is true, so the button follows
            // Init's permission check.
            ForceCheckinCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.CanForceCheckin))
                .OnExecuteCompleted(_ => Close(ObtainDocumentMode.ForceCheckout));
        }

        public string Message
        {
            get => message;
            set => this.RaiseAndSetIfChanged(ref message, value);
        }

        public bool CanForceCheckin
        {
            get => canForceCheckin;
            set => this.RaiseAndSetIfChanged(ref canForceCheckin, value);
        }

        public bool IsTopMost
        {
            get => isTopMost;
            set => this.RaiseAndSetIfChanged(ref isTopMost, value);
        }

        public ObtainDocumentMode? CheckoutAction { get; private set; }

        public ICommand OpenReadOnlyCommand { get; }

        public ICommand ForceCheckinCommand { get; }

        public void Init(DocumentInfo document, UserInfo checkedoutUserInfo)
        {
            // Resets the previous choice, so a reused dialog that is closed without either command
            // reports null.
            CheckoutAction = null;
            CanForceCheckin = document?.HasAdminPermision ?? false;
            // The placeholders receive, in order: the name, the user's display name or else the
            // raw user id, the date and the comment. Any of these may be null when document or
            // checkedoutUserInfo is null.
            Message = string.Format(Resources.CheckoutAlertMessage, document?.Name, checkedoutUserInfo?.DisplayName ?? document?.CheckedoutByUserId,
                document?.CheckedoutDate, document?.CheckedoutComment);
        }

        private void Close(ObtainDocumentMode checkoutAction)
        {
            // The choice is set before closing so it is already in place when the caller resumes;
            // if CloseDialogCommand is null, the choice is set but the dialog stays open.
            CheckoutAction = checkoutAction;
            CloseDialogCommand?.Execute(true);
        }
    }
}

/*
 * ConfirmCommand sets FreezeAccessList to true and closes the dialog with true; no other code in
 * this class sets the flag, so it stays false when the dialog closes any other way.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
    /// <summary>
    /// Asks the user to confirm freezing a document's access list.
    /// </summary>
    public class FreezAclConfirmationDialogViewModel : DialogReactiveObject
    {
        public FreezAclConfirmationDialogViewModel(IExceptionLogger exceptionLogger)
        {
            ConfirmCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ =>
                {
                    FreezeAccessList = true;
                    CloseDialogCommand?.Execute(true);
                }, exceptionLogger);
        }

        public bool FreezeAccessList { get; private set; }

        public IReactiveCommand<object> ConfirmCommand { get; }
    }
}

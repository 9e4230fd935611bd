/*
 * Dialog view model with a settable close command and a force-closed flag.
 */
using System.Windows.Input;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDialogViewModel
    {
        ICommand CloseDialogCommand { get; set; }

        bool IsForceClosed { get; set; }
    }
}

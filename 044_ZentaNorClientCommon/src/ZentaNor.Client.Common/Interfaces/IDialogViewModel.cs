/*
 * Contract for dialog view models that exposes a close command and a forced-close flag.
 */
using System.Windows.Input;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IDialogViewModel
    {
        ICommand CloseDialogCommand { get; set; }

        bool IsForceClosed { get; set; }
    }
}

/*
 * Abstract base for dialog view models that carries a replaceable close command, which raises
 * change notification when swapped, and a plain force-closed flag.
 */
using GalaSoft.MvvmLight;
using ZentaNor.Client.Common.Interfaces;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel
    {
        private ICommand closeDialogCommand;

        public ICommand CloseDialogCommand
        {
            get { return closeDialogCommand; }
            set { Set(() => CloseDialogCommand, ref closeDialogCommand, value); }
        }

        public bool IsForceClosed { get; set; }
    }
}

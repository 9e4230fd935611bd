/*
 * Base for dialog view models: hosts supply CloseDialogCommand, which raises change notifications
 * for bindings, while IsForceClosed is a plain flag without notification.
 */
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public abstract class DialogReactiveObject : ViewModelReactiveObject, IDialogViewModel
  {
    private ICommand closeDialogCommand;

    public ICommand CloseDialogCommand
    {
      get => closeDialogCommand;
      set => this.RaiseAndSetIfChanged(ref closeDialogCommand, value);
    }

    public bool IsForceClosed { get; set; }
  }
}

/*
 * Base class for dialog view models. CloseDialogCommand is assigned from outside and raises a
 * change notification. Derived classes execute it to close the dialog with a result, and
 * IsForceClosed is a settable flag.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ReactiveUI;
using System.Windows.Input;

namespace ZentaNor.SyncClient.ViewModels
{
  public abstract class DialogReactiveObject : ReactiveObject, IDialogViewModel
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

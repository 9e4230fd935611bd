/*
 * Backs a dialog for opening a document that is in a checkout conflict, offering read-only, copy
 * or new-version opening through the nested version view model. Initialize pushes the lock state,
 * status, subversioning flag and latest label into that nested model. Two subscriptions keep it
 * disabled, with its version name cleared, while read-only is chosen. OpenDocumentCommand closes
 * the dialog with true only when the version name passes validation.
 */
using ZentaNor.Rest.Contracts.Enums;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public class CheckoutConflictActionViewModel : DialogReactiveObject
  {
    private string message;
    private bool isOpenReadOnly;
    private bool isOpenAsCopy;
    private string openReadOnlyTitle;
    private bool isTopMost;

    public CheckoutConflictActionViewModel(OpenNewVersionConfigurationViewModel openNewVersionConfigurationViewModel,
                                           ResizableDialogViewModel resizableDialogViewModel)
    {
      OpenNewVersionConfigurationViewModel = openNewVersionConfigurationViewModel;

      // A null validation result counts as valid, since null?.Any() == true is false. Any returned
      // error keeps the dialog open and moves focus to the version name box. CloseDialogCommand
      // must be assigned before this runs.
      OpenDocumentCommand = ReactiveCommand.Create().OnExecuteCompleted<object>(_ =>
                                                                                {
                                                                                  var validationResult = OpenNewVersionConfigurationViewModel.ValidateVersionName();
                                                                                  if (validationResult?.Any() == true)
                                                                                  {
                                                                                    OpenNewVersionConfigurationViewModel.ForceSetFocusToVersionNameTxtBox();
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                    CloseDialogCommand.Execute(true);
                                                                                  }
                                                                                });

      ResizableDialogViewModel = resizableDialogViewModel;
      ResizableDialogViewModel.Initialize(GetType());

      // WhenAnyValue emits the current value on subscription, so these subscriptions also run once
      // at construction. Switching to read-only clears any typed version name.
      this.WhenAnyValue(vm => vm.IsOpenReadOnly)
          .Where(value => value)
          .Subscribe(_ => OpenNewVersionConfigurationViewModel.VersionName = null);

      // Disables the version settings whenever read-only is chosen and re-enables them when it is
      // cleared.
      this.WhenAnyValue(vm => vm.IsOpenReadOnly)
          .Subscribe(value => { OpenNewVersionConfigurationViewModel.IsEnabled = !value; });
    }

    public void Initialize(bool isLocked, OperationStatus status, bool isSubversioningEnabled, int[] latestVersionLabel)
    {
      // Official version is preselected only for a Checkout status on an unlocked document; for
      // example, Checkout with isLocked true gives false.
      OpenNewVersionConfigurationViewModel.OpenAsOfficialVersion = status == OperationStatus.Checkout && !isLocked;
      OpenNewVersionConfigurationViewModel.OpenAsSubVersion      = false;
      OpenNewVersionConfigurationViewModel.IsSubversioningEnabled= isSubversioningEnabled;
      OpenNewVersionConfigurationViewModel.InitializeVersionLabels(latestVersionLabel);
    }

    public bool IsTopMost
    {
      get => isTopMost;
      set => this.RaiseAndSetIfChanged(ref isTopMost, value);
    }

    public string Message
    {
      get => message;
      set => this.RaiseAndSetIfChanged(ref message, value);
    }

    public string OpenReadOnlyTitle
    {
      get => openReadOnlyTitle;
      set => this.RaiseAndSetIfChanged(ref openReadOnlyTitle, value);
    }

    public bool IsOpenReadOnly
    {
      get => isOpenReadOnly;
      set => this.RaiseAndSetIfChanged(ref isOpenReadOnly, value);
    }

    public bool IsOpenAsCopy
    {
      get => isOpenAsCopy;
      set => this.RaiseAndSetIfChanged(ref isOpenAsCopy, value);
    }

    public OpenNewVersionConfigurationViewModel OpenNewVersionConfigurationViewModel { get; private set; }

    public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }

    public ICommand OpenDocumentCommand { get; private set; }
  }
}

/*
 * Holds the message for a stamping confirmation dialog and a flag, with change notification,
 * recording whether the stamp settings conflict dialog should be suppressed.
 */
namespace ZentaNor.Client.Presentation.ViewModels
{
  using ReactiveUI;

  public class StampingConfirmationViewModel : DialogReactiveObject
  {
    private bool dontShowStampSettingsConflictDialog;

    public string Message { get; set; }

    public bool DontShowStampSettingsConflictDialog
    {
      get { return dontShowStampSettingsConflictDialog; }
      set { this.RaiseAndSetIfChanged(ref dontShowStampSettingsConflictDialog, value); }
    }
  }
}

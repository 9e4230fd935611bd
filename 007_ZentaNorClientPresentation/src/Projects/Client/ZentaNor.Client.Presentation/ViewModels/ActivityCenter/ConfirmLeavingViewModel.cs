/*
 * Holds the state of a confirmation prompt that offers a choice between leaving and continuing. It
 * keeps the prompt text, two button captions and a visibility flag, and each one raises change
 * notifications so that bound views refresh. The two commands run no logic of their own, so the
 * choice takes effect wherever they are observed.
 */
using ZentaNor.Client.Common.Extensions;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter;

public class ConfirmLeavingViewModel : ViewModelReactiveObject
{
    private bool isVisible;
    private string cancelButtonCaption;
    private string leaveButtonCaption;
    private string confirmationText;

    public ConfirmLeavingViewModel()
    {
        // Both commands are tied to this view model through DisposeWith, so they are released
        // together with it.
        LeaveCommand = ReactiveCommand.Create().DisposeWith(this);
        ContinueCommand = ReactiveCommand.Create().DisposeWith(this);
    }

    public string ConfirmationText
    {
        get => confirmationText;
        set => this.RaiseAndSetIfChanged(ref confirmationText, value);
    }

    public string LeaveButtonCaption
    {
        get => leaveButtonCaption;
        set => this.RaiseAndSetIfChanged(ref leaveButtonCaption, value);
    }

    public string ContinueButtonCaption
    {
        // The value is kept in the cancelButtonCaption field.
        get => cancelButtonCaption;
        set => this.RaiseAndSetIfChanged(ref cancelButtonCaption, value);
    }

    public bool IsVisible
    {
        get => isVisible;
        set => this.RaiseAndSetIfChanged(ref isVisible, value);
    }

    public IReactiveCommand<object> LeaveCommand { get; private set; }
    public IReactiveCommand<object> ContinueCommand { get; private set; }
}

using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// A row of an activity center list (a section header or an entry), named for UI automation.
    /// </summary>
    public abstract class DocumentListItem : ViewModelReactiveObject
    {
        private string automationId;

        public string AutomationId
        {
            get => automationId;
            set => this.RaiseAndSetIfChanged(ref automationId, value);
        }
    }
}

using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    /// <summary>
    /// Base document attribute view model
    /// </summary>
    public class ProfileDetailsDocumentAttributeItemViewModel : ProfileDetailsItemViewModel
    {
        private string text;
        /// <summary>
        /// Protected so derived items can keep the id string in step with another field without
        /// going through the Id setter.
        /// </summary>
        protected string id;
        private bool isVisible = true;

        /// <summary>
        /// Gets or sets plain text to save.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { this.RaiseAndSetIfChanged(ref text, value); }
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public virtual string Id
        {
            get { return id; }
            set { this.RaiseAndSetIfChanged(ref id, value); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { this.RaiseAndSetIfChanged(ref isVisible, value); }
        }

        /// <summary>
        /// Built from Id, so it changes whenever Id does.
        /// </summary>
        public override string AutomationId => $"ProfileDetailsAttribute_{Id}";
    }
}

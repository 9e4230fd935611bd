using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    /// <summary>
    /// Base class for document profile details items
    /// </summary>
    public abstract class ProfileDetailsItemViewModel : ViewModelReactiveObject
    {
        private string caption;

        /// <summary>
        /// Each item supplies its own identifier for UI automation; derived items build it from
        /// their Id.
        /// </summary>
        public abstract string AutomationId { get; }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return caption; }
            set { this.RaiseAndSetIfChanged(ref caption, value); }
        }
    }
}

using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// An entry of an activity center list that stands for a document or a container (an envelope on the server).
    /// </summary>
    public abstract class EnvelopeListItemViewModel : DocumentListItem
    {
        private string envelopeId;
        private bool isVisible = true;
        private bool existsInEchoFolder;
        private bool useOnlineModeForOpening;

        public string EnvelopeId
        {
            get => envelopeId;
            set => this.RaiseAndSetIfChanged(ref envelopeId, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }

        /// <summary>Gets or sets whether a local echo copy of the document is at hand.</summary>
        public bool ExistsInEchoFolder
        {
            get => existsInEchoFolder;
            set => this.RaiseAndSetIfChanged(ref existsInEchoFolder, value);
        }

        /// <summary>Gets or sets whether opening fetches the document from the server instead of the echo copy.</summary>
        public bool UseOnlineModeForOpening
        {
            get => useOnlineModeForOpening;
            set => this.RaiseAndSetIfChanged(ref useOnlineModeForOpening, value);
        }
    }
}

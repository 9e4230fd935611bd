using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The preview panel of a document in the Outlook panels: the document, its title, the preview address and its loading state.
    /// </summary>
    public class NdDocumentPreviewPanelViewModel : ReactiveObject
    {
        private const string DocumentTitleFormat = "{0}.{1} ({2} v.{3})";

        private DirectoryContentItemViewModel document;
        private string documentTitle;
        private string previewUrl;
        private bool isPreviewLoading;
        private bool hideWebControl;
        private bool showMessagePreviewNotLoaded;
        private string previewNotLoadedCaption;

        public DirectoryContentItemViewModel Document
        {
            get => document;
            set => this.RaiseAndSetIfChanged(ref document, value);
        }

        public string DocumentTitle
        {
            get => documentTitle;
            private set => this.RaiseAndSetIfChanged(ref documentTitle, value);
        }

        public string PreviewUrl
        {
            get => previewUrl;
            set => this.RaiseAndSetIfChanged(ref previewUrl, value);
        }

        public bool IsPreviewLoading
        {
            get => isPreviewLoading;
            set => this.RaiseAndSetIfChanged(ref isPreviewLoading, value);
        }

        public bool HideWebControl
        {
            get => hideWebControl;
            set => this.RaiseAndSetIfChanged(ref hideWebControl, value);
        }

        public bool ShowMessagePreviewNotLoaded
        {
            get => showMessagePreviewNotLoaded;
            set => this.RaiseAndSetIfChanged(ref showMessagePreviewNotLoaded, value);
        }

        public string PreviewNotLoadedCaption
        {
            get => previewNotLoadedCaption;
            set => this.RaiseAndSetIfChanged(ref previewNotLoadedCaption, value);
        }

        public IReactiveCommand<object> OpenDocumentCommand { get; set; }

        /// <summary>Closes the preview (the Outlook explorer sets it to bring its standard reading pane back).</summary>
        public IReactiveCommand<object> ClosePreviewCommand { get; set; }

        public void SetupDocumentTitle(string name, string extension, string identifier, string versionLabel)
        {
            DocumentTitle = string.Format(DocumentTitleFormat, name, extension, identifier, versionLabel);
        }

        /// <summary>Tells that no preview could be had: the web control hides and the caption shows.</summary>
        public void ShowNotLoadedError()
        {
            IsPreviewLoading = false;
            HideWebControl = true;
            ShowMessagePreviewNotLoaded = true;
        }
    }
}

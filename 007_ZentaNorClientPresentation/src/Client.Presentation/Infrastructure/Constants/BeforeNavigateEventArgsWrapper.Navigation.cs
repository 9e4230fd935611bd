using EO.WebBrowser;

namespace ZentaNor.Client.Presentation.Infrastructure
{
    /// <summary>
    /// The navigation the sign-in browser is about to make, told to the login view models; cancelling it cancels the
    /// browser's navigation.
    /// </summary>
    public partial class BeforeNavigateEventArgsWrapper
    {
        private readonly BeforeNavigateEventArgs source;
        private bool cancel;

        public BeforeNavigateEventArgsWrapper(BeforeNavigateEventArgs source)
        {
            this.source = source;
        }

        public string OldUrl { get; set; }

        public string NewUrl { get; set; }

        public string FrameName { get; set; }

        public bool IsMainFrame { get; set; }

        public bool IsRedirect { get; set; }

        public string Method { get; set; }

        public NavigationType NavigationType { get; set; }

        public bool Cancel
        {
            get { return source?.Cancel ?? cancel; }
            set
            {
                cancel = value;
                if (source != null)
                {
                    source.Cancel = value;
                }
            }
        }
    }
}

#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    public partial class DocumentErrorMessageWindow
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentErrorMessageWindow"/> class.
        /// </summary>
        public DocumentErrorMessageWindow()
        {
            // Only loads the XAML; this window has no code-behind logic of its own.
            InitializeComponent();
        }

        #endregion Public Constructors
    }
}

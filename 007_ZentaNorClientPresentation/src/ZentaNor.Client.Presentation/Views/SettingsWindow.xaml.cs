#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    public partial class SettingsWindow
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsWindow"/> class.
        /// </summary>
        public SettingsWindow()
        {
            // Only loads the XAML; this window has no code-behind logic.
            InitializeComponent();
        }

        #endregion Constructors
    }
}

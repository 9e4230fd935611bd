namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AdvancedSearchDialogWindow.xaml
    /// </summary>
    public partial class AdvancedSearchDialogWindow
    {
        /// <summary>
        /// All content and behaviour come from the XAML loaded here.
        /// </summary>
        public AdvancedSearchDialogWindow()
        {
            this.InitializeComponent();
        }
    }
}

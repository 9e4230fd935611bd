namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for LinkMessageWindow.xaml
    /// </summary>
    public partial class LinkMessageWindow
    {
        /// <summary>
        /// All content and behaviour come from the XAML loaded here.
        /// </summary>
        public LinkMessageWindow()
        {
            this.InitializeComponent();
        }
    }
}

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for OngoingUploadsMessageWindow.xaml
    /// </summary>
    public partial class OngoingUploadsMessageWindow
    {
        /// <summary>
        /// All content and behaviour come from the XAML loaded here.
        /// </summary>
        public OngoingUploadsMessageWindow()
        {
            this.InitializeComponent();
        }
    }
}

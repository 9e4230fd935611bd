namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for InsertAttachmentWindow.xaml
    /// </summary>
    public partial class InsertAttachmentWindow
    {
        /// <summary>
        /// All content and behaviour come from the XAML loaded here.
        /// </summary>
        public InsertAttachmentWindow()
        {
            this.InitializeComponent();
        }
    }
}

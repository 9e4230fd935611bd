namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for CheckoutConflictActionWindow.xaml
    /// </summary>
    public partial class CheckoutConflictActionWindow
    {
        /// <summary>
        /// All content and behaviour come from the XAML loaded here.
        /// </summary>
        public CheckoutConflictActionWindow()
        {
            this.InitializeComponent();
        }
    }
}

using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for CompareDocumentsWindow.xaml
    /// </summary>
    public partial class CompareDocumentsWindow : Window
    {
        /// <summary>
        /// Builds the window from its XAML; no further setup is done here.
        /// </summary>
        public CompareDocumentsWindow()
        {
            // Named XAML elements stay null until this call has run.
            InitializeComponent();
        }
    }
}

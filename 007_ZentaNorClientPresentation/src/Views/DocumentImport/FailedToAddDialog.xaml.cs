using System.Windows;

namespace ZentaNor.Client.Presentation.Views.DocumentImport
{
    /// <summary>
    /// Interaction logic for FailedToAddDialog.xaml
    /// </summary>
    public partial class FailedToAddDialog : Window
    {
        /// <summary>
        /// Builds the window from its XAML, and nothing else is set up in code.
        /// </summary>
        public FailedToAddDialog()
        {
            InitializeComponent();
        }
    }
}

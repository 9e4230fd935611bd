/*
 * Code-behind for a warning dialog whose close button simply closes the window; all other content
 * and behavior come from its markup.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for OpenDocumentsWarningDialog.xaml
    /// </summary>
    public partial class OpenDocumentsWarningDialog : Window
    {
        public OpenDocumentsWarningDialog()
        {
            this.InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

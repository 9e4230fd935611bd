/*
 * Code-behind for a dialog window that loads its XAML content and closes itself when its
 * close-button handler runs.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for DisabledAddinsDialog.xaml
    /// </summary>
    public partial class DisabledAddinsDialog : Window
    {
        public DisabledAddinsDialog()
        {
            this.InitializeComponent();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

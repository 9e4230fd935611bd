/*
 * Confirmation dialog whose button sets DialogResult to true, which closes the window and returns
 * true from ShowDialog.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for ConfirmationWindow.xaml
    /// </summary>
    public partial class ConfirmationWindow
    {
        public ConfirmationWindow()
        {
            this.InitializeComponent();
        }

        private void ButtonClick(object sender, RoutedEventArgs e) => this.DialogResult = true;
    }
}

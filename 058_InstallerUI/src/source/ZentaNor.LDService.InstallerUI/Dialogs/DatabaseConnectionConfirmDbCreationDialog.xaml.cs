/*
 * Code-behind of a modal confirmation window.
 */
namespace ZentaNor.LDService.InstallerUI.Dialogs
{
    using System.Windows;

    public partial class DatabaseConnectionConfirmDbCreationDialog : Window
    {
        public DatabaseConnectionConfirmDbCreationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog, and ShowDialog then returns
        /// true.
        /// </summary>
        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

/*
 * Code-behind of a modal confirmation window for granting access.
 */
namespace ZentaNor.LDService.InstallerUI.Dialogs
{
    using System.Windows;

    public partial class DatabaseConnectionGrantAccessDialog : Window
    {
        public DatabaseConnectionGrantAccessDialog()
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

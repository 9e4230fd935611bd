/*
 * Code-behind for a dialog whose typed connection string is read straight from the
 * DbConnectionString text box, with no validation here.
 */
namespace ZentaNor.LDService.InstallerUI.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class DatabaseConnectionAdvancedDialog : Window
    {
        public DatabaseConnectionAdvancedDialog()
        {
            InitializeComponent();
        }

        public string ConnectionString
        {
            get { return DbConnectionString.Text; }
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // When the window is shown with ShowDialog, setting DialogResult closes it, and
            // ShowDialog returns true to the caller.
            DialogResult = true;
        }
    }
}

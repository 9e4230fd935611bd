/*
 * Each time the wizard page is entered, runs the view model's Enter command to fill in a starting
 * connection string; nothing happens if the data context is another type.
 */
using System.Windows;
using ZentaNor.LDService.InstallerUI.ViewModels;

namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public partial class DatabaseConnectionWizardPage : ValidateWizardPage {
        public DatabaseConnectionWizardPage() {
            InitializeComponent();
            Enter += DatabaseConnectionWizardPageOnEnter;
        }

        private void DatabaseConnectionWizardPageOnEnter(object sender, RoutedEventArgs e) {
            (DataContext as DatabaseConnectionPageViewModel)?.Enter.Execute(null);
        }
    }
}

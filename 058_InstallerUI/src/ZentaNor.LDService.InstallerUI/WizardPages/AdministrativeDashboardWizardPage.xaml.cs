/*
 * Code-behind for a validating wizard page that only loads its XAML layout.
 */
namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public partial class AdministrativeDashboardWizardPage : ValidateWizardPage {
        public AdministrativeDashboardWizardPage() {
            InitializeComponent();
        }
    }
}

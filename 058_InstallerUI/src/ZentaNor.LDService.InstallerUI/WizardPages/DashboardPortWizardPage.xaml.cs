/*
 * Code-behind that only loads the dashboard port page's XAML layout.
 */
namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public partial class DashboardPortWizardPage : ValidateWizardPage {

        public DashboardPortWizardPage() {
            InitializeComponent();
        }
    }
}

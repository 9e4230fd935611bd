namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public partial class DatabaseConnectionWizardPage : ValidateWizardPage {
        public DatabaseConnectionWizardPage() {
            InitializeComponent();
        }
    }
}

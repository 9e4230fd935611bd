/*
 * Code-behind that only loads the storage location page's XAML layout.
 */
namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public partial class StorageLocationWizardPage : ValidateWizardPage {
        public StorageLocationWizardPage() {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ZentaNor.LDService.InstallerUI.WizardPages
{
    /// <summary>
    /// Interaction logic for ServiceLogonUserWizardPage.xaml
    /// </summary>
    public partial class ServiceLogonUserWizardPage : ValidateWizardPage
    {
        public ServiceLogonUserWizardPage()
        {
            InitializeComponent();
        }
    }
}

/*
 * Only loads its markup; the page's other behavior is inherited from ValidateWizardPage or defined
 * in XAML.
 */
using System.Windows.Controls;

namespace ZentaNor.LDService.InstallerUI.WizardPages
{
    /// <summary>
    /// Interaction logic for InstallDirectoryWizardPage.xaml
    /// </summary>
    public partial class InstallDirectoryWizardPage : ValidateWizardPage
    {
        public InstallDirectoryWizardPage()
        {
            InitializeComponent();
        }
    }
}

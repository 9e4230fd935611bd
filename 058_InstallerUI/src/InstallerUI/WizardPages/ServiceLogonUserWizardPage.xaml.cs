/*
 * Code-behind for the page where the service logon account and password are entered.
 */
using System.Windows;
using System.Windows.Controls;
using ZentaNor.LDService.InstallerUI.ViewModels;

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

        /// <summary>
        /// PasswordBox has no bindable password property, so the secure password is passed to the
        /// view model's command on every change; nothing happens under any other DataContext.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as ServiceLogonUserPageViewModel)?.SetPassword.Execute(((PasswordBox)sender).SecurePassword);
        }
    }
}

/*
 * Bridges the password box and its view model, since PasswordBox.Password cannot be data-bound. On
 * entering the page the stored password is copied into the box, and each edit is sent back through
 * SetPassword.
 */
using System.Windows;
using ZentaNor.LDService.InstallerUI.ViewModels;

namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public partial class SmtpConfigurationWizardPage : ValidateWizardPage {

        public SmtpConfigurationWizardPage() {
            InitializeComponent();
            Enter += SmtpConfigurationWizardPageOnEnter;
        }

        private void SmtpConfigurationWizardPageOnEnter(object sender, RoutedEventArgs e) {
            SmtpLogonPasswordBox.Password = (DataContext as SmtpPageViewModel)?.SmtpPassword;
        }

        private void SmtpLogonPasswordBoxPasswordChanged(object sender, RoutedEventArgs e) {
            (DataContext as SmtpPageViewModel)?.SetPassword.Execute(SmtpLogonPasswordBox.Password);
        }
    }
}

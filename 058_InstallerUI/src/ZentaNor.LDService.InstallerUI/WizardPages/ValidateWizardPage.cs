/*
 * Wizard page base used by the validating pages. It adds a bindable BusyMessage dependency
 * property, registered without metadata, so it reads null until set.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public class ValidateWizardPage : WizardPage {
        #region Dependency Properties
        public static readonly DependencyProperty BusyMessageProperty = DependencyProperty.Register(
            nameof(BusyMessage), typeof(string), typeof(ValidateWizardPage));

        public string BusyMessage {
            get => (string) GetValue(BusyMessageProperty);
            set => SetValue(BusyMessageProperty, value);
        }
        #endregion
    }
}

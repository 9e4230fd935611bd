/*
 * Whenever the page's data context changes to the terms view model, its RTF stream is loaded into
 * the rich text box's selection and then disposed; other data contexts leave the box as it is.
 */
using System.Windows;
using ZentaNor.LDService.InstallerUI.ViewModels;
using Xceed.Wpf.Toolkit;

namespace ZentaNor.LDService.InstallerUI.WizardPages {
    public partial class TermsOfUseWizardPage : WizardPage {

        public TermsOfUseWizardPage() {
            InitializeComponent();
        }

        private void PageDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (DataContext is TermsOfUsePageViewModel viewModel) {
                using (var stream = viewModel.GetTermsOfUseStream()) {
                    TermsOfUseRichTextBox.Selection.Load(stream, DataFormats.Rtf);
                }
            }
        }
    }
}

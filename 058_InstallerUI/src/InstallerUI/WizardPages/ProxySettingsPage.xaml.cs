namespace ZentaNor.LDService.InstallerUI.WizardPages
{
    /// <summary>
    /// Interaction logic for ProxySettingsPage.xaml
    /// </summary>
    public partial class ProxySettingsPage : ValidateWizardPage
    {
        /// <summary>
        /// InitializeComponent loads the XAML; the page adds no code-behind logic.
        /// </summary>
        public ProxySettingsPage()
        {
            InitializeComponent();
        }
    }
}

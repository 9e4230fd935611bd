/*
 * Hosts one wizard page at a time and swaps it whenever the view model reports a new CurrentPage.
 * The page control comes from a fixed array indexed by the view model's PageIndex and gets
 * CurrentPage as its data context, so the index and the page object must change together. Closing
 * the window hands over to the application's DispatcherInvokeShutdown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ZentaNor.LDService.InstallerUI.WizardPages;

namespace ZentaNor.LDService.InstallerUI
{
    /// <summary>
    /// The installer's window: the wizard page of the current step, with the current step's view model.
    /// </summary>
    public partial class InstallerWindow : Window
    {
        private readonly InstallerWindowViewModel viewModel;
        private readonly ServiceBootstrapperApplication application;
        /// <summary>
        /// These pages are created once and reused, so a page keeps its controls' state when it is
        /// visited again. Their order must match the PageIndex values 0 to 9.
        /// </summary>
        private readonly FrameworkElement[] pages =
        {
            new TermsOfUseWizardPage(), new InstallDirectoryWizardPage(), new ServiceLogonUserWizardPage(), new DatabaseConnectionWizardPage(),
            new StorageLocationWizardPage(), new DashboardPortWizardPage(), new AdministrativeDashboardWizardPage(), new GlobalFilteringWizardPage(),
            new ProxySettingsPage(), new SmtpConfigurationWizardPage()
        };

        public InstallerWindow(InstallerWindowViewModel viewModel, ServiceBootstrapperApplication application)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            this.application = application;
            DataContext = viewModel;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            ShowPage();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CurrentPage triggers a swap; a change to PageIndex alone is not acted on until
            // CurrentPage is raised.
            if (e.PropertyName == nameof(InstallerWindowViewModel.CurrentPage))
            {
                ShowPage();
            }
        }

        /// <summary>
        /// Sets the data context before hosting the page and then, for Xceed wizard pages, raises
        /// the Enter event. A PageIndex outside 0 to 9 throws IndexOutOfRangeException.
        /// </summary>
        private void ShowPage()
        {
            var page = pages[viewModel.PageIndex];
            page.DataContext = viewModel.CurrentPage;
            PageHost.Content = page;
            (page as Xceed.Wpf.Toolkit.WizardPage)?.RaiseEvent(new RoutedEventArgs(Xceed.Wpf.Toolkit.WizardPage.EnterEvent));
        }

        private void OnClosed(object sender, EventArgs e)
        {
            application.DispatcherInvokeShutdown();
        }
    }
}

/*
 * Code-behind for a confirmation dialog where both buttons close it with DialogResult true. Only
 * the change button also sets ApplyRecommendedMaxPoolSize on the data-context view model.
 */
namespace ZentaNor.LDService.InstallerUI.Dialogs
{
    using System.Windows;

    using ZentaNor.LDService.InstallerUI.ViewModels;

    public partial class DatabaseConnectionConfirmMaxPoolSize : Window
    {
        #region Constructors

        public DatabaseConnectionConfirmMaxPoolSize()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handling

        private void ContinueButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ChangeButtonClick(object sender, RoutedEventArgs e)
        {
            // DialogResult alone cannot tell the two buttons apart, so the caller must read
            // ApplyRecommendedMaxPoolSize afterwards. If DataContext is not that view model type,
            // the flag is simply not set.
            DialogResult = true;
            var model = this.DataContext as DatabaseConnectionPageViewModel.ConfirmDatabaseMaxPoolSizeViewModel;
            if (model != null)
            {
                model.ApplyRecommendedMaxPoolSize = true;
            }
        }

        #endregion
    }
}

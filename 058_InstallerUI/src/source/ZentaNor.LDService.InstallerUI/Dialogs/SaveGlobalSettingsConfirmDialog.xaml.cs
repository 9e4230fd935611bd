/*
 * Code-behind for a confirm dialog. Continue closes it with DialogResult true; discard closes it
 * with false and sets DiscardSettings on the data-context view model.
 */
namespace ZentaNor.LDService.InstallerUI.Dialogs
{
    using System.Windows;
    using ZentaNor.LDService.InstallerUI.ViewModels;

    public partial class SaveGlobalSettingsConfirmDialog : Window
    {
        public SaveGlobalSettingsConfirmDialog()
        {
            InitializeComponent();
        }

        private void DiscardChangesButtonClick(object sender, RoutedEventArgs e)
        {
            // Closing the window any other way also yields false, so DiscardSettings is what marks
            // an explicit discard.
            DialogResult = false;
            var dataContext = this.DataContext as ConfirmSaveGlobalSettingsViewModel;
            if(dataContext != null)
            {
                dataContext.DiscardSettings = true;
            }
        }

        private void ContinueButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

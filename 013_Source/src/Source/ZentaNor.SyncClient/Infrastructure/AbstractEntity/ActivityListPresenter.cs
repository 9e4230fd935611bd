/*
 * Shows the activity list window, creating it on first use and making it the application's main
 * window. A static flag makes a nested call return at once while a show is in progress. The window
 * is also not shown while it owns other windows.
 */
using System.Windows;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.Helpers;
using ZentaNor.SyncClient.ViewModels;
using ZentaNor.SyncClient.Views;

namespace ZentaNor.SyncClient.Infrastructure.ConcreteEntity
{
    public class ActivityListPresenter : IActivityListPresenter
    {
        /// <summary>
        /// Static, so the guard is shared by all presenter instances, while the window field
        /// belongs to each instance.
        /// </summary>
        private static bool windowIsOpening;

        private readonly NotificationWindowViewModel notificationWindowViewModel;
        private NotificationWindow activityListWindow;

        public ActivityListPresenter(NotificationWindowViewModel notificationWindowViewModel)
        {
            this.notificationWindowViewModel = notificationWindowViewModel;
        }

        public void ShowActivityList()
        {
            if (windowIsOpening)
            {
                return;
            }

            windowIsOpening = true;

            if (activityListWindow == null)
            {
                InitializeActivityListWindow();
            }

            // The flag must be cleared on this early exit as well; otherwise every later call
            // would return at the first check.
            if (activityListWindow.OwnedWindows.Count > 0)
            {
                windowIsOpening = false;
                return;
            }

            activityListWindow.Show();
            // Passes the retry limit from ConstantValues, currently 5.
            activityListWindow.Activate(ConstantValues.MaxRetryActivateCount);
            windowIsOpening = false;
        }

        private void InitializeActivityListWindow()
        {
            activityListWindow = new NotificationWindow
            {
                DataContext = notificationWindowViewModel
            };
            Application.Current.MainWindow = activityListWindow;
        }
    }
}

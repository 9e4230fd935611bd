/*
 * Hosts the long-name rename dialog and binds it to its view model, giving the view model the
 * window's Close unless it already has a close action.
 */
using System;
using System.Windows;
using ZentaNor.SyncClient.Infrastructure.Helpers;
using ZentaNor.SyncClient.ViewModels;

namespace ZentaNor.SyncClient.Views
{
    public partial class LongNameRenameWindow : Window
    {
        public LongNameRenameWindow(LongNameRenameWindowViewModel viewModel)
        {
            InitializeComponent();
            if (viewModel.CloseAction == null)
            {
                viewModel.CloseAction = Close;
            }
            DataContext = viewModel;
        }
        
        /// <summary>
        /// Recomputes the window position on every activation.
        /// </summary>
        private void WindowActivated(object sender, EventArgs e)
        {
            StartupPositionCalculator.SetWindowStartupPosition(this);
        }
    }
}

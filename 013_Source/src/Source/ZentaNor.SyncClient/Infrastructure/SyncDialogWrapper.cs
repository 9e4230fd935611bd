using System;
using System.Windows;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Infrastructure
{
    /// <summary>
    /// Shows one of ndSync's windows for a view model: the view model becomes the window's data context, and a dialog
    /// view model gets the command that closes the window.
    /// </summary>
    public class SyncDialogWrapper<T> where T : Window
    {
        private readonly T window;

        public SyncDialogWrapper(T window)
        {
            this.window = window;
        }

        public bool? ShowDialog(object viewModel)
        {
            Prepare(viewModel);
            return window.ShowDialog();
        }

        public bool? Show(object viewModel)
        {
            Prepare(viewModel);
            window.Show();
            return null;
        }

        private void Prepare(object viewModel)
        {
            window.DataContext = viewModel;

            if (viewModel is IDialogViewModel dialogViewModel)
            {
                var closeDialogCommand = ReactiveCommand.Create();
                closeDialogCommand.Subscribe(_ => window.Close());
                dialogViewModel.CloseDialogCommand = closeDialogCommand;
                window.Closed += (sender, args) => dialogViewModel.IsForceClosed = true;
            }
        }
    }
}

using System;
using System.Windows;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Infrastructure
{
    /// <summary>
    /// Shows one of ndSync's windows for a view model: the view model becomes the window's data context, and a dialog
    /// view model gets the command that closes the window; a modal window closed with <c>true</c> or <c>false</c> gives
    /// that as its dialog result. The window is closed on its own thread, whichever thread the view model closes it from.
    /// </summary>
    public class SyncDialogWrapper<T> where T : Window
    {
        private readonly T window;
        private bool isShownAsDialog;

        public SyncDialogWrapper(T window)
        {
            this.window = window;
        }

        public bool? ShowDialog(object viewModel)
        {
            Prepare(viewModel);
            isShownAsDialog = true;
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
                closeDialogCommand.Subscribe(result => window.Dispatcher.Invoke(() =>
                {
                    if (isShownAsDialog && result is bool dialogResult)
                    {
                        window.DialogResult = dialogResult;
                    }
                    else
                    {
                        window.Close();
                    }
                }));
                dialogViewModel.CloseDialogCommand = closeDialogCommand;
                window.Closed += (sender, args) =>
                {
                    isShownAsDialog = false;
                    dialogViewModel.IsForceClosed = true;
                };
            }
        }
    }
}

/*
 * Declares the UI operations other code reaches through one interface. They cover busy-indicator
 * state and content, an IDisposable busy scope, message boxes, running work on the UI thread, the
 * main window handle, closing the UI and dispatcher shutdown.
 */
namespace ZentaNor.LDService.InstallerUI
{
    using System;
    using System.Windows;

    public interface IUiInteractionService
    {
        #region Properties

        bool IsBusy { get; set; }

        string BusyContent { get; set; }

        #endregion

        #region Methods

        MessageBoxResult ShowMessageBox(string messageBoxText, MessageBoxButton button, MessageBoxImage icon);

        void CloseUiAndExit();

        void RunOnUiThread(Action body, bool isUserInteraction);

        IntPtr MainWindowHandle { get; }

        void DispatcherInvokeShutdown();

        IDisposable CreateBusyIndicatorScope(string busyContent);

        #endregion
    }
}

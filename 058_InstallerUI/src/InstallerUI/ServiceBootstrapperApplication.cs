/*
 * Runs the bootstrapper's interface on a WPF dispatcher thread. Run applies command-line settings,
 * builds the Model and window view model, and detects the install state. It shows the window only
 * in full or passive display mode, then blocks in the dispatcher loop until shutdown and passes
 * model.Result to Engine.Quit. Other threads reach the interface through RunOnUiThread, which
 * waits for user interactions such as message boxes and only queues other work.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ZentaNor.LDService.InstallerUI.Properties;

namespace ZentaNor.LDService.InstallerUI
{ 
    public class ServiceBootstrapperApplication : BootstrapperApplication, IUiInteractionService
    {
        private readonly object userInteractionLock = new object();

        private Dispatcher dispatcher;
        private InstallerWindow installerMainWindow;
        private InstallerWindowViewModel installerWindowViewModel;
        /// <summary>
        /// Counts pending user interactions so that IsUserInteraction stays true until the last
        /// nested or overlapping one finishes.
        /// </summary>
        private int userInteractionCount;
        /// <summary>
        /// Forwards to the view model, so it is usable only after Run has created it.
        /// </summary>
        public bool IsBusy
        {
            get => installerWindowViewModel.IsBusy;
            set => installerWindowViewModel.IsBusy = value;
        }
        public string BusyContent
        {
            get => installerWindowViewModel.BusyContent;
            set => installerWindowViewModel.BusyContent = value;
        }
        public IntPtr MainWindowHandle { get; private set; } = IntPtr.Zero;

        protected override void Run()
        {
            Engine.Log(LogLevel.Verbose, $"Running the {Resources.ProductName} Installer BA.");
            SetAppConfigFromCommandArgs();

            // Captured before any UI work so that RunOnUiThread can marshal calls from other
            // threads back to this one.
            dispatcher = Dispatcher.CurrentDispatcher;
            var model = new Model(this);
            installerWindowViewModel = new InstallerWindowViewModel(model, this);

            Engine.Log(LogLevel.Verbose, $"Running Engine.Detect.");
            Engine.Detect();

            if (Command.Display == Display.Full || Command.Display == Display.Passive)
            {
                Engine.Log(LogLevel.Verbose, "Creating a UI.");

                installerMainWindow = new InstallerWindow(installerWindowViewModel, this);
                // EnsureHandle creates the native window before Show, so MainWindowHandle is
                // already valid when the window appears.
                MainWindowHandle = new System.Windows.Interop.WindowInteropHelper(installerMainWindow).EnsureHandle();

                installerMainWindow.Show();
            }

            // Blocks until the dispatcher is shut down, for example by DispatcherInvokeShutdown;
            // in silent modes no window exists, so that shutdown must still be requested.
            Dispatcher.Run();

            Engine.Quit(model.Result);

            Engine.Log(LogLevel.Verbose, $"Exiting the {Resources.ProductName} Installer BA with {model.Result}.");
        }

        public void CloseUiAndExit()
        {
            RunOnUiThread(() =>
            {
                installerMainWindow?.Close();
            }, false);
        }

        public MessageBoxResult ShowMessageBox(string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            var result = MessageBoxResult.None;
            // Runs synchronously because isUserInteraction is true, so result is assigned before
            // it is returned.
            RunOnUiThread(() =>
            {
                result = MessageBox.Show(messageBoxText, string.Format(Resources.DialogTitle, Resources.ProductName), button, icon);
            }, true);
            return result;
        }

        public void RunOnUiThread(Action body, bool isUserInteraction)
        {
            if (isUserInteraction)
            {
                lock (userInteractionLock)
                {
                    userInteractionCount++;
                    installerWindowViewModel.IsUserInteraction = true;
                }
            }

            try
            {
                // Called from the UI thread, the body runs inline.
                if (dispatcher.CheckAccess())
                {
                    body();
                }
                else if (isUserInteraction)
                {
                    dispatcher.Invoke(body);
                }
                else
                {
                    // Only queued, so this method may return before body runs, and exceptions from
                    // body do not reach the caller.
                    dispatcher.BeginInvoke(body);
                }
            }
            finally
            {
                // Done in finally so the counter still drops if body throws.
                if (isUserInteraction)
                {
                    lock (userInteractionLock)
                    {
                        userInteractionCount--;
                        if (userInteractionCount == 0)
                        {
                            installerWindowViewModel.IsUserInteraction = false;
                        }
                    }
                }
            }
        }

        public void DispatcherInvokeShutdown()
        {
            dispatcher.InvokeShutdown();
        }

        public IDisposable CreateBusyIndicatorScope(string busyContent = null)
        {
            return new BusyIndicatorScope(this, busyContent);
        }

        private void SetAppConfigFromCommandArgs()
        {
            var commandLineArgs = Command.GetCommandLineArgs();
            foreach (var commandLineArg in commandLineArgs)
            {
                // Requires at least two characters after "--"; for example "--a=b=c" splits at the
                // first '=' into setting "a" and value "b=c", and arguments without '=' are
                // ignored.
                if (commandLineArg.StartsWith("--") && commandLineArg.Length >= 4)
                {
                    var equalsIndex = commandLineArg.IndexOf('=');
                    if (equalsIndex != -1)
                    {
                        var setting = commandLineArg.Substring("--".Length, equalsIndex - "--".Length).Trim();
                        var value = commandLineArg.Substring(equalsIndex + 1, commandLineArg.Length - equalsIndex - 1).Trim();
                        System.Configuration.ConfigurationManager.AppSettings.Set(setting, value);
                        Engine.Log(LogLevel.Verbose, $"Set application setting '{setting}' to '{value}'.");
                    }
                }
            }
        }
    }
}

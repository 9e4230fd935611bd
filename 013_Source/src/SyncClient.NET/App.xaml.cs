/*
 * Starts and shuts down the WPF synchronization client and acts as its dialog factory. OnStartup
 * sets the Rx main-thread scheduler and builds the Unity container, which injects this object's
 * dependency properties. It then runs one block through ExceptionLogger.Process, with Shutdown(-1)
 * as the second delegate: protocol setup, the explorer-restart switch, the tray icon, event
 * subscriptions, the start path, auto-update and opening the named-pipe service host. Messages on
 * the global event stream open notification windows through the subscriptions. Each dialog goes
 * through ShowDialog, which moves the call onto the dispatcher and chooses owner, placement and
 * modality. OnExit closes the host, then disposes the tray view model and the container.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Practices.Unity;
using Mono.Options;
using ZentaNor.Authorization.PKCE;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Common.Properties;
using ZentaNor.SyncClient.Infrastructure;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Infrastructure.Helpers;
using ZentaNor.SyncClient.Service.Abstract;
using ZentaNor.SyncClient.Service.Concrete;
using ZentaNor.SyncClient.ViewModels;
using ZentaNor.SyncClient.ViewModels.Factories;
using ZentaNor.SyncClient.Views;
using ReactiveUI;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using SyncSettings = ZentaNor.SyncClient.Common.Properties.Settings;
using InjectionContainer = ZentaNor.Client.Common.Contracts.Infrastructure.InjectionContainer;
using IEnvironmentHelper = ZentaNor.Client.Common.Contracts.Interfaces.IEnvironmentHelper;
using InternetConnectionAdapter = ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity.InternetConnectionAdapter;

namespace ZentaNor.SyncClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IDialogFactory
    {
        /// <summary>
        /// Passed to AutoUpdateManager.Initialize as the delay argument, alongside the check
        /// interval read from settings.
        /// </summary>
        private const int AutoUpdateCheckDelay = 20;
        /// <summary>
        /// Relative folder combined with the local application data folder to give the folder
        /// handed to the auto-update manager.
        /// </summary>
        private const string AutoUpdateFolderPath = "ZentaNor\\ndSync";
        private const string HockeyAppId = "APP_CENTER_APP_SECRET";

        /// <summary>
        /// Assigned only after every earlier startup step in the protected block has succeeded, so
        /// it is still null if one of them threw; OnExit checks for that.
        /// </summary>
        private static ServiceHost synchronizationServiceHost;
        /// <summary>
        /// Serializes the find-or-create logic of the long-path and long-name windows, so two
        /// messages handled together cannot both create a window.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Set to true before the UI handler runs and cleared in its finally block; the Where
        /// filter drops UnauthenticatedMessage while it is true, so a burst of such messages yields
        /// one message box and one login prompt.
        /// </summary>
        private volatile bool isUnauthenticatedHandlerExecuting = false;
        /// <summary>
        /// Kept so it can be disposed on exit; it stays null if startup failed before
        /// ConfigureTrayIcon, hence the null-conditional call.
        /// </summary>
        private NotifyIconViewModel notifyIconViewModel;

        /// <summary>
        /// This and the other [Dependency] properties stay null until container.BuildUp(this) runs
        /// at the end of RegisterTypes, so nothing may log or push events before that call.
        /// </summary>
        [Dependency]
        public IExceptionLogger ExceptionLogger { get; set; }

        [Dependency]
        public IActionLogger ActionLogger { get; set; }

        [Dependency]
        public IEventStream GlobalEvents { get; set; }

        [Dependency]
        public IUserAdapter UserAdapter { get; set; }

        [Dependency]
        public IAutoUpdateManager AutoUpdateManager { get; set; }

        /// <summary>
        /// Builds a WCF host for NdSynchronizationService at the named-pipe address from
        /// EnvironmentHelper; the caller opens it.
        /// </summary>
        private static ServiceHost GetSynchronizationService()
        {
            return new ServiceHost(typeof(NdSynchronizationService), Common.Helpers.EnvironmentHelper.SynchronizationNamedPipeUri());
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Set first so that ReactiveUI work scheduled on the main-thread scheduler runs on
            // this application's WPF dispatcher.
            RxApp.MainThreadScheduler = new DispatcherScheduler(Dispatcher);
            base.OnStartup(e);
            // Process-wide setting that enables TLS 1.0, 1.1 and 1.2 for ServicePointManager-based
            // connections; it comes before any network work the modules or update checks start.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            RegisterTypes();
            ActionLogger.Log(ActionTextHelper.ApplicationStartedMessage);
            
            ExceptionLogger.Process(
                () =>
                    {
                        // Prepares the protocol handler configuration for the ndsync scheme,
                        // pointing it at the running executable's path.
                        ProtocolHandlerRegistryConfigurator.PrepareConfiguration("ndsync", Assembly.GetEntryAssembly().Location);
                        RestartExplorerIfNeeded(e);
                        
                        ConfigureTrayIcon();
                        SetUpSubscriptions();
                        StartApp();
                        LaunchAutoUpdateManager();

                        // Opened near the end of startup, so clients on the pipe reach a container
                        // and event stream that are already set up.
                        synchronizationServiceHost = GetSynchronizationService();
                        synchronizationServiceHost.Open();
                        // The call is removed entirely from builds compiled without the RELEASE
                        // symbol, because of the Conditional attribute on the method.
                        ConfigureCrashReporting();
                    },
                () => Shutdown(-1));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Null when startup threw before the host was created.
            if (synchronizationServiceHost != null)
            {
                // Wrapped so that a failing Close does not stop disposal of the tray icon and
                // container or the closing log entry.
                ExceptionLogger.Process(synchronizationServiceHost.Close);
            }

            notifyIconViewModel?.Dispose();
            ((IDisposable)InjectionContainer.Current).Dispose();
            ActionLogger.Log(ActionTextHelper.ApplicationClosedMessage);

            base.OnExit(e);
        }

        /// <summary>
        /// Mono.Options matches "-r" or "--restartexplorer"; the trailing colon makes the value
        /// optional, and the callback runs only when the switch is present.
        /// </summary>
        private void RestartExplorerIfNeeded(StartupEventArgs e)
        {
            new OptionSet
            {
                { "r:|restartexplorer:", "Restarts explorer.exe", RestartExplorerAction }
            }.Parse(e.Args);

            // The three-second pause runs whether or not the switch was given, and it blocks the
            // dispatcher thread during startup.
            Thread.Sleep(3000);
        }

        /// <summary>
        /// The option value is ignored; restart failures go to the exception logger, so startup
        /// carries on.
        /// </summary>
        private void RestartExplorerAction(string option)
        {
            ExceptionLogger.Process(RestartExplorerManager.Restart);
        }

        private void ConfigureTrayIcon()
        {
            // Resolved from the container and initialized before any subscription or start logic
            // can push messages to it.
            notifyIconViewModel = InjectionContainer.Current.Resolve<NotifyIconViewModel>();
            notifyIconViewModel.Initialize();
        }

        private void SetUpSubscriptions()
        {
            // Each window-opening message type maps to one handler below, and each subscription is
            // handed the exception logger.
            GlobalEvents
                .Of<ShowLongPathItemsMessage>()
                .SubscribeUISafe(ShowLongPathNotification, ExceptionLogger);

            GlobalEvents
                .Of<ShowLowDiskSpaceMessage>()
                .SubscribeUISafe(ShowLowDiskSpaceNotification, ExceptionLogger);

            GlobalEvents
                .Of<ShowNonBlockingMessageBox>()
                .SubscribeUISafe(ShowNonBlockingMessageBox, ExceptionLogger);

            GlobalEvents
                .Of<ShowLongNameRenameWindow>()
                .SubscribeUISafe(ShowLongNameRenameNotification, ExceptionLogger);

            // Example trace: the first UnauthenticatedMessage passes the filter, and Do sets the
            // flag and may push a logout. The UI handler then shows the message box and pushes
            // ShowLoginMessage. Messages that arrive before the finally block runs are filtered
            // out.
            GlobalEvents.Of<UnauthenticatedMessage>()
                .Where(_ => !this.isUnauthenticatedHandlerExecuting)
                .Do(_ =>
                    {
                        this.isUnauthenticatedHandlerExecuting = true;

                        // A logout is pushed only while a current user is still stored, so an
                        // already logged-out state is not logged out again.
                        if (this.UserAdapter.GetCurrentUserInfo().HasResult)
                        {
                            this.GlobalEvents.Push(new LogoutMessage());
                        }
                    })
                .SubscribeUISafe(
                    _ =>
                    {
                        try
                        {
                            // Shown through ShowDialog as an NdSyncMessageBox, which counts as
                            // modal here because it is not a RansomwareDialog.
                            ShowMessageBox(
                                ZentaNor.SyncClient.Properties.Resources.NotAuthenticatedMessage,
                                ZentaNor.SyncClient.Properties.Resources.NdSyncMessageBoxCaption,
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);

                            this.GlobalEvents.Push(new ShowLoginMessage());
                        }
                        finally
                        {
                            // Reset in finally so that an exception while showing the box or
                            // pushing the login message cannot leave every later
                            // UnauthenticatedMessage filtered out.
                            this.isUnauthenticatedHandlerExecuting = false;
                        }
                    },
                    this.ExceptionLogger);
        }

        private void LaunchAutoUpdateManager()
        {
            // For example, the local application data folder plus the relative path constant gives
            // the per-user update folder.
            var autoUpdateFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AutoUpdateFolderPath);

            // Initialize receives the host, URL, folder, delay and interval before Launch is
            // called.
            AutoUpdateManager.Initialize(
                ZentaNor.SyncClient.Properties.Settings.Default.InstallerVersionHost,
                ZentaNor.SyncClient.Properties.Settings.Default.InstallerVersionUrl,
                autoUpdateFolder,
                AutoUpdateCheckDelay,
                ZentaNor.SyncClient.Properties.Settings.Default.AutoUpdateCheckInterval);

            AutoUpdateManager.Launch();
        }

        /// <summary>
        /// Calls are compiled out unless RELEASE is defined; as async void, the method returns to
        /// OnStartup at the first await.
        /// </summary>
        [Conditional("RELEASE")]
        private async void ConfigureCrashReporting()
        {
            // Starts App Center with the Analytics and Crashes services, then enables the SDK.
            AppCenter.Start(HockeyAppId, typeof(Analytics), typeof(Crashes));
            await AppCenter.SetEnabledAsync(true);
        }

        /// <summary>
        /// Chooses one of three exclusive start paths: first launch shows the tour, a stored user
        /// is logged in and synced, and otherwise a login prompt is shown if settings ask for it.
        /// </summary>
        private void StartApp()
        {
            var wasLaunchedSettings = InjectionContainer.Current.Resolve<IWasLaunchedSettings>();

            // On first launch, the tour is shown and the flag is saved, and the method returns.
            // Login and sync are skipped even if user info exists.
            if (!wasLaunchedSettings.WasLaunched)
            {
                var notificationWindowViewModel = InjectionContainer.Current.Resolve<NotificationWindowViewModel>();
                notificationWindowViewModel.ShowTourCommand.Execute(true);
                wasLaunchedSettings.WasLaunched = true;
                wasLaunchedSettings.Save();
                return;
            }

            if (this.UserAdapter.GetCurrentUserInfo().HasResult)
            {
                // Announces the restored login before synchronization starts.
                this.GlobalEvents.Push(new LoginMessage());

                // Runs off the UI thread. OnUserLogin is called before the full pull sync so the
                // manager is set up for the user before it pulls.
                Task.Run(() =>
                    {
                        var synchronizationManager = InjectionContainer.Current.Resolve<ISynchronizationManager>();
                        synchronizationManager.OnUserLogin();
                        synchronizationManager.RunFullPullSynchronization();
                    });

                return;
            }

            if (SyncSettings.Default.ShowLoginOnStartup)
            {
                this.GlobalEvents.Push(new ShowLoginMessage());
            }
        }

        /// <summary>
        /// Creates the container and publishes it through InjectionContainer.Current before the
        /// modules are added. The same wrapper is then registered as an instance so it can be
        /// injected.
        /// </summary>
        private void RegisterTypes()
        {
            var container = new UnityContainer();
            InjectionContainer.Current = new UnityContainerWrapper(container);
            
            // Every settings interface resolves to the same SyncSettings.Default object. Types
            // given ContainerControlledLifetimeManager are single instances per container, while
            // the rest are created anew on each resolve. IDialogFactory resolves to this App.
            container
                .AddExtension(new DalModule())
                .AddExtension(new InfrastructureModule())

                .AddExtension(new DradaZoModule(
                    SyncSettings.Default,
                    ZentaNor.SyncClient.Properties.Settings.Default.Hosts))

                .RegisterInstance<IProxySettings>(SyncSettings.Default)
                .RegisterInstance<IHostSettings>(SyncSettings.Default)
                .RegisterInstance<ILoggingSettings>(SyncSettings.Default)
                .RegisterInstance<IWasLaunchedSettings>(SyncSettings.Default)
                .RegisterInstance<ICustomLoginSettings>(SyncSettings.Default)
                .RegisterInstance<ILoginSettings>(SyncSettings.Default)
                .RegisterInstance<IAutoUpdateSettings>(SyncSettings.Default)
                .RegisterInstance<ICircuitBreakerSettings>(SyncSettings.Default)
                .RegisterInstance<IShowUnsyncedLocalContentSettings>(SyncSettings.Default)
                
                .RegisterInstance(InjectionContainer.Current)
                .RegisterInstance<IDocumentUploaderConfiguration>(SyncSettings.Default)
                .RegisterInstance<IParallelExecutorConfiguration>(SyncSettings.Default)
                .RegisterInstance<IParallelExecutorFactoryConfiguration>(SyncSettings.Default)

                .RegisterType<IEnvironmentHelper, Client.Common.Infrastructure.EnvironmentHelper>(new ContainerControlledLifetimeManager())
                .RegisterType<IActivityListPresenter, ActivityListPresenter>(new ContainerControlledLifetimeManager())
                .RegisterType<ITrayIcon, WindowsFormsTrayIcon>(new ContainerControlledLifetimeManager())
                .RegisterType<ILocalNotSyncedItemsProvider, LocalNotSyncedItemsProvider>()
                .RegisterType<ICircuitBreakerSuspiciousActivitiesUploader, CircuitBreakerSuspiciousActivitiesUploader>(new ContainerControlledLifetimeManager())
                .RegisterType<IFolderTreeNodeViewModelFactory, FolderTreeNodeViewModelFactory>(new ContainerControlledLifetimeManager())
                .RegisterType<ICircuitBreakerViewModelFactory, ViewModelFactory>(new ContainerControlledLifetimeManager())
                .RegisterType<INdContainerImageProvider, NdContainerImageProvider>(new ContainerControlledLifetimeManager())
                .RegisterType<IHostInfoChecker, HostInfoChecker>(new ContainerControlledLifetimeManager())
                .RegisterType<IInternetConnectionAdapter, InternetConnectionAdapter>()

                .RegisterType<INdSynchronizationService, NdSynchronizationService>()

                .RegisterInstance<IScheduler>(Scheduler.Default)
                .RegisterType<NotificationWindowViewModel>(new ContainerControlledLifetimeManager())
                .RegisterType<TourViewModel>()
                .RegisterType<HostWindowViewModel>()
                .RegisterType<SettingsViewModel>()
                .RegisterType<SyncReportProblemViewModel>()
                .RegisterType<SelectFoldersViewModel>()
                .RegisterType<Client.Presentation.ViewModels.NotifyViewModel>()
                .RegisterType<IDateTimeHelper, Client.Common.Infrastructure.DateTimeHelper>(new ContainerControlledLifetimeManager())
                .RegisterType<IRegistryAdapter, Client.Common.Infrastructure.RegistryAdapter>()
                .RegisterType<IEventStream, global::System.Reactive.EventStream>(new ContainerControlledLifetimeManager())
                .RegisterType<IAuthenticationStorageAdapter, SyncAuthenticationStorageAdapter>()
                .RegisterType<IUserAdapter, SyncUserAdapter>()
                .RegisterInstance<IDialogFactory>(this)
                .RegisterType<IMessageProvider, MessageProvider>()
                .RegisterType<ICustomAuthenticationAdapter, CustomAuthenticationAdapter>(new ContainerControlledLifetimeManager())
                .RegisterType<IAuthenticationAdapter, CustomAuthenticationAdapter>(new ContainerControlledLifetimeManager());

            // Fills the [Dependency] properties of this instance, including the singleton event
            // stream shared with every other resolved component.
            container.BuildUp(this);
        }

        /// <summary>
        /// Reuses an open LongPathItemsWindow by passing the new list to its view model. Only when
        /// none is open is a new window created, so at most one such window exists.
        /// </summary>
        private void ShowLongPathNotification(ShowLongPathItemsMessage message)
        {
            lock (locker)
            {
                var longPathWindow = Application.Current.Windows
                    .OfType<LongPathItemsWindow>()
                    .FirstOrDefault();

                // Assumes the window's DataContext is the LongPathItemsWindowViewModel it was
                // constructed with.
                if (longPathWindow != null)
                {
                    ((LongPathItemsWindowViewModel)longPathWindow.DataContext).Initialize(message.LongPathItemsList);
                    return;
                }

                var viewModel = InjectionContainer.Current.Resolve<LongPathItemsWindowViewModel>();
                viewModel.Initialize(message.LongPathItemsList);

                var window = new LongPathItemsWindow(viewModel);
                window.Show();
            }
        }

        /// <summary>
        /// Same find-or-reinitialize pattern as the long-path handler, passing the sync item, the
        /// name-length flag, the server name and the maximum length.
        /// </summary>
        private void ShowLongNameRenameNotification(ShowLongNameRenameWindow message)
        {
            lock (this.locker)
            {
                var window = Application.Current.Windows
                    .OfType<LongNameRenameWindow>()
                    .FirstOrDefault();

                if (window != null)
                {
                    ((LongNameRenameWindowViewModel)window.DataContext).Initialize(
                        message.SyncItem,
                        message.OriginalNameFromServerLongerThanLocalName,
                        message.OriginalNameFromServer,
                        message.MaxLength);
                    return;
                }

                var viewModel = InjectionContainer.Current.Resolve<LongNameRenameWindowViewModel>();
                viewModel.Initialize(
                    message.SyncItem,
                    message.OriginalNameFromServerLongerThanLocalName,
                    message.OriginalNameFromServer,
                    message.MaxLength);

                var newWindow = new LongNameRenameWindow(viewModel);
                newWindow.Show();
            }
        }

        /// <summary>
        /// Passed as a singleton, so if a LowDiskSpaceMessage window is already open it is
        /// activated instead of opening another one.
        /// </summary>
        private void ShowLowDiskSpaceNotification(ShowLowDiskSpaceMessage message)
        {
            var viewModel = InjectionContainer.Current.Resolve<LowDiskSpaceMessageViewModel>();

            this.ShowDialog<LowDiskSpaceMessage>(viewModel, true);
        }

        /// <summary>
        /// Bypasses ShowDialog: each message gets its own window, shown with Show so the caller is
        /// not blocked, and there is no singleton check or owner.
        /// </summary>
        private void ShowNonBlockingMessageBox(ShowNonBlockingMessageBox message)
        {
            var messageBox = new NdSyncMessageBox();

            var viewModel = new NdSyncMessageBoxViewModel(
                message.MessageBoxText,
                message.Caption,
                message.Button,
                message.Icon,
                ExceptionLogger,
                ActionLogger);

            // The close command is created here so that it closes this particular box instance.
            viewModel.CloseDialogCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(
                    _ => messageBox.Close(),
                    ExceptionLogger);

            messageBox.DataContext = viewModel;
            messageBox.Show();
        }

        /// <summary>
        /// On the UI thread the dialog is shown directly. From another thread, BeginInvoke queues
        /// it and Wait blocks the caller until that operation finishes, after which the result
        /// captured by the lambda is returned.
        /// </summary>
        public bool? ShowDialog<T>(object viewModel, bool isSingleton = false) where T : Window
        {
            bool? result = null;

            if (Dispatcher.CheckAccess())
            {
                result = ShowDialogInternal<T>(viewModel, isSingleton);
            }
            else
            {
                Dispatcher.BeginInvoke((Action)(() => { result = ShowDialogInternal<T>(viewModel, isSingleton); })).Wait();
            }

            return result;
        }

        /// <summary>
        /// The result is read from the view model after ShowDialog returns. This depends on the box
        /// being shown modally, so the user's choice is already set.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText,
                                               string caption,
                                               MessageBoxButton button,
                                               MessageBoxImage icon,
                                               MessageBoxResult defautResult = MessageBoxResult.None,
                                               bool isTopMost = false)
        {
            var viewModel = new NdSyncMessageBoxViewModel(messageBoxText, caption, button, icon, ExceptionLogger, ActionLogger);

            this.ShowDialog<NdSyncMessageBox>(viewModel);

            return viewModel.Result;
        }

        public MessageBoxResult ShowMessageBoxWithOwner(System.Windows.Forms.IWin32Window owner,
                                                        string message,
                                                        string caption,
                                                        MessageBoxButton button,
                                                        MessageBoxImage messageBoxImage,
                                                        MessageBoxResult defautResult = MessageBoxResult.None)
        {
            throw new NotSupportedException();
        }

        public System.Windows.Forms.DialogResult ShowMessageBoxWithOwner(System.Windows.Forms.IWin32Window owner,
                                                                         string message,
                                                                         string caption,
                                                                         System.Windows.Forms.MessageBoxButtons button,
                                                                         System.Windows.Forms.MessageBoxIcon messageBoxImage,
                                                                         MessageBoxResult defautResult = MessageBoxResult.None)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Shows a window of type T, or activates the existing one when isSingleton is set. In that
        /// case it returns null without showing anything.
        /// </summary>
        private bool? ShowDialogInternal<T>(object viewModel, bool isSingleton) where T : Window
        {
            if (isSingleton)
            {
                var singleton = Windows.OfType<T>().SingleOrDefault();

                if (singleton != null)
                {
                    singleton.Activate(ConstantValues.MaxRetryActivateCount);
                    return null;
                }
            }

            // Windows are resolved from the container, so a window type registered as a singleton
            // would return the same instance.
            var window = InjectionContainer.Current.Resolve<T>();

            var isModal = CheckIfShouldBeShownAsModal(window);
            // Ownerless case: there is no main window, the window is the main window itself, or it
            // is non-modal. Such a window gets its own taskbar button and is centered on screen.
            if (MainWindow == null || MainWindow.Equals(window) || !isModal)
            {
                window.ShowInTaskbar = true;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                // The newest window owned by the main window becomes the owner when one exists,
                // stacking the dialog above it. Example: with a settings dialog open, a new dialog
                // is owned by the settings dialog, has no taskbar button and is centered on it.
                var ownedWindow = MainWindow.OwnedWindows.OfType<Window>().LastOrDefault();

                window.Owner = ownedWindow ?? MainWindow;
                // A taskbar button is shown only when the dialog is owned directly by the main
                // window.
                window.ShowInTaskbar = ownedWindow == null;
                window.WindowStartupLocation = CheckIfDialogShouldBeShownAboveOwner(window.Owner)
                    ? WindowStartupLocation.CenterOwner
                    : WindowStartupLocation.CenterScreen;
            }

            // Modal windows go through the wrapper's ShowDialog and others through Show, both with
            // the view model.
            var wrapper = new SyncDialogWrapper<T>(window);
            return isModal ? wrapper.ShowDialog(viewModel) : wrapper.Show(viewModel);
        }

        public bool HasActiveDialog()
        {
            throw new NotSupportedException();
        }

        public bool? ShowDialog<T>(IntPtr? parentWindowHandle, object viewModel, bool isSingleton = false)
            where T : Window
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dialogs owned by a LongPathItemsWindow or a NotificationWindow are centered on screen
        /// instead of on the owner.
        /// </summary>
        private static bool CheckIfDialogShouldBeShownAboveOwner(Window owner)
        {
            return !(owner is LongPathItemsWindow)
                   && !(owner is NotificationWindow);
        }

        /// <summary>
        /// Only RansomwareDialog is shown non-modally; every other window type is modal.
        /// </summary>
        private static bool CheckIfShouldBeShownAsModal(Window window)
        {
            return !(window is RansomwareDialog);
        }
    }
}

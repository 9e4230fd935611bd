/*
 * Backs the activity center window: it turns event-stream messages, connection monitor changes and
 * UI commands into bindable properties, tab selection and dialog or process launches. The
 * constructor collects the three document-list tabs and the import tab, subscribes to login,
 * online, offline, auto-update, logout and secured-link messages, and builds commands whose
 * handlers open dialogs, start processes or push messages back onto the event stream. Connectivity
 * is kept as four separate flags that UpdateIsInternetConnectedState combines into
 * IsInternetConnected, and a subscription passes that value on to each tab. ShowTab picks the
 * active tab by type and can first route through a confirm-leaving prompt while the secured link
 * options are shown. Most subscriptions are tied to this view model's lifetime through
 * DisposeWith.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.DisabledAddinsTracking;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter.RenameingMessages;
using ZentaNor.Client.Presentation.ViewModels.Login;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.ViewModels.SecuredLinks;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.EmailData.Contracts;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using AutoUpdateState = ZentaNor.Client.Common.Contracts.Enums.AutoUpdateState;
using ConnectionToZentaNorState = ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// Represents logic for available commands in context menu and bound to these commands actions. Provides view model for documents area in echo client dialog
    /// </summary>
    public class NotificationAreaViewModel : ViewModelReactiveObject
    {
        private const string GO_TO_HELP_LINK = "https://help.example/s/article/205220000";
        /// <summary>
        /// Formatted with the current host settings Name in OpenZentaNor, and the result is
        /// assigned to the UriBuilder Host.
        /// </summary>
        private const string ZENTANOR_URL_FORMAT = "{0}/neWeb2/docCent.aspx";
        /// <summary>
        /// Query text filled with the login repo id; OpenZentaNor only sets it when that id is
        /// non-empty.
        /// </summary>
        private const string WHR_PARAMETER = "&whr={0}";

        private readonly IEventStream eventStream;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IDialogFactory dialogFactory;
        /// <summary>
        /// Derived from ShowLogin through ToProperty, so ShowLogout is always the inverse of
        /// ShowLogin.
        /// </summary>
        private readonly ObservableAsPropertyHelper<bool> showLogoutPropertyHelper;
        /// <summary>
        /// Read once in the constructor from the notification settings; later changes to that
        /// setting do not reach this instance.
        /// </summary>
        private readonly bool pinOnStartup;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly INotificationsSettingsAdapter notificationsSettingsAdapter;
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IMessageProvider messageProvider;
        private readonly IEchoingSettings echoingSettings;
        private readonly ILoginSettings loginSettings;
        private readonly IInjectionContainer injectionContainer;
        private readonly ISplunkEventsUploader splunkEventsUploader;
        private readonly IFileCacheManager fileCacheManager;
        private readonly INotifyAboutOngoingUploads notifyAboutOngoingUploads;
        private readonly IProcessesHelper processesHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IUserAdapter userAdapter;
        private readonly IOfflineModeManager offlineModeManager;
        private readonly SecuredLinkOptionsViewModel securedLinkOptionsViewModel;
        private readonly IConnectionMonitor connectionMonitor;
        /// <summary>
        /// The three document-list tabs in the order grouped-by-date, cached, home; used to start
        /// or cancel loading, refresh echo existence info and apply the max item count.
        /// </summary>
        private readonly List<INotificationAreaDocumentListViewModel> availableDocumentsTabs;
        /// <summary>
        /// The document-list tabs followed by the import tab; ShowTab and GetAvailableTabType look
        /// tabs up here by type, and the IsInternetConnected subscription sets IsOnlineMode on each
        /// entry.
        /// </summary>
        private readonly List<INotificationAreaTabViewModel> availableTabs;
        private readonly IEmailDataReader emailDataReader;

        private bool isContextMenuEnabled;
        private bool showLogin;
        private bool isNewVersionAvailable;
        private bool isDocumentsAreaVisible;
        /// <summary>
        /// Set when an online message with a current user id starts document loading, and reset on
        /// logout, so loading starts at most once per login.
        /// </summary>
        private bool wasLoadingTriggered;
        private bool isInternetConnected;
        private bool isAddinsDisabledNotificationVisible;
        private EntryNameViewModel activeNameEditorViewModel;
        private bool isConnectedToZentaNor;
        private ActivityCenterVisualParameters dialogVisualParameters;
        private bool isOpenedDocumentsNotificationVisible;
        private INotificationAreaTabViewModel activeDocumentsTab;
        /// <summary>
        /// Null while no tab is selected, for example while the secured link options replace the
        /// tab content.
        /// </summary>
        private ActivityCenterTab? activeDocumentsTabType;
        private bool isSwitchOfflineModeMenuItemEnabled;
        private string switchOfflineModeMenuItemToolTip;
        private string switchOfflineModeMenuItemHeader;
        /// <summary>
        /// The tab last chosen through ShowTab; it is not cleared when the secured link options are
        /// shown, so it is used to return afterwards and as the fallback when the view properties
        /// are saved.
        /// </summary>
        private INotificationAreaTabViewModel lastActiveTab;
        /// <summary>
        /// Replaced each time ShowTab shows the confirm-leaving prompt, so only the most recent
        /// target tab reacts to Leave.
        /// </summary>
        private IDisposable leaveCommandSubscription;
        private IDisposable cancelLeavingSubscription;
        /// <summary>
        /// Input to IsInternetConnected, written by the system internet connection message; starts
        /// true in the constructor.
        /// </summary>
        private volatile bool isNetworkAvailable;
        private volatile bool isOfflineMode;
        /// <summary>
        /// Starts false, so the first call to UpdateIsInternetConnectedState makes
        /// IsInternetConnected false until an OnlineStateChangedMessage reports online.
        /// </summary>
        private volatile bool isEchoClientOnlineState;
        private bool isSecuredLinkOptionsVisible;

        public NotificationAreaViewModel(
            IEventStream eventStream,
            IExceptionLogger exceptionLogger,
            IDialogFactory dialogFactory,
            IInjectionContainer container,
            IFileCacheManager fileCacheManager,
            INotifyAboutOngoingUploads notifyAboutOngoingUploads,
            IProcessesHelper processesHelper,
            IHostSettingsProvider hostSettingsProvider,
            INotificationsSettingsAdapter notificationsSettingsAdapter,
            IAutoUpdateManager autoUpdateManager,
            IAuthenticationStorageAdapter authenticationStorageAdapter,
            System.Reactive.Concurrency.IScheduler asyncSchedulerInstance,
            IAddinActivationAdapter addinActivationAdapter,
            IConnectionMonitor connectionMonitor,
            IMessageProvider messageProvider,
            IUserSettingsAdapter userSettingsAdapter,
            IEchoingSettings echoingSettings,
            ILoginSettings loginSettings,
            ISplunkEventsUploader splunkEventsUploader,
            IWebBrowserHelper webBrowserHelper,
            IFileInfoHelper fileInfoHelper,
            INotificationAreaDocumentListViewModel groupedByDateNotificationsViewModel,
            INotificationAreaDocumentListViewModel cachedDocumentsListViewModel,
            INotificationAreaDocumentListViewModel homeDocumentsListViewModel,
            INotificationAreaTabViewModel documentImportTabViewModel,
            IUserAdapter userAdapter,
            LoginOperationViewModel loginOperationViewModel,
            IOfflineModeManager offlineModeManager,
            SwitchToOnlineModePopupViewModel switchToOnlineModePopupViewModel,
            ViewModelFactory viewModelFactory,
            ILocalFoldersAccessSettings localFoldersAccessSettings,
            IEmailDataReader emailDataReader)
        {
            this.eventStream = eventStream;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.injectionContainer = container;
            this.fileCacheManager = fileCacheManager;
            this.notifyAboutOngoingUploads = notifyAboutOngoingUploads;
            this.processesHelper = processesHelper;
            this.hostSettingsProvider = hostSettingsProvider;
            this.notificationsSettingsAdapter = notificationsSettingsAdapter;
            this.autoUpdateManager = autoUpdateManager;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.messageProvider = messageProvider;
            this.echoingSettings = echoingSettings;
            this.loginSettings = loginSettings;
            this.splunkEventsUploader = splunkEventsUploader;
            this.fileInfoHelper = fileInfoHelper;
            this.userAdapter = userAdapter;
            this.offlineModeManager = offlineModeManager;
            this.emailDataReader = emailDataReader;
            // The callback ignores its argument and returns to the last active tab without a leave
            // prompt; when no tab was ever selected it passes a null tab type to ShowTab.
            this.securedLinkOptionsViewModel = viewModelFactory.CreateSecuredLinkOptionsViewModel(_ =>
            {
                ShowTab(lastActiveTab?.ActivityCenterTabType, false);
            }).DisposeWith(this);
            // The captions are set once here; ShowTab only toggles IsVisible and subscribes to the
            // Leave and Continue commands.
            this.ConfirmLeavingViewModel = viewModelFactory.CreateConfirmLeavingViewModel().DisposeWith(this);
            this.ConfirmLeavingViewModel.ConfirmationText = Resources.ConfirmLeavingSecuredLinksText;
            this.ConfirmLeavingViewModel.ContinueButtonCaption = Resources.ContinueButtonCaption;
            this.ConfirmLeavingViewModel.LeaveButtonCaption = Resources.LeaveButtonCaption;
            this.connectionMonitor = connectionMonitor;
            // Both start true so the UI does not show a disconnected state before the monitor or
            // messages report; the first recompute replaces isInternetConnected with the combined
            // value.
            isInternetConnected = true;
            isConnectedToZentaNor = true;
            LoginOperationViewModel = loginOperationViewModel;
            SwitchToOnlineModePopupViewModel = switchToOnlineModePopupViewModel;
            // Visible at startup only when a current user id exists and either the refresh token
            // or the access token for the current client id is non-blank; for example, a user id
            // with a blank refresh token and a non-blank access token gives true.
            IsDocumentsAreaVisible = userAdapter.GetCurrentUserId().HasResult &&
                (!string.IsNullOrWhiteSpace(authenticationStorageAdapter.RetrieveRefreshToken(hostSettingsProvider.GetCurrentSettings().ClientId)) ||
                 !string.IsNullOrWhiteSpace(authenticationStorageAdapter.GetAccessToken(hostSettingsProvider.GetCurrentSettings().ClientId)));

            // Captured in a local and read by the add-ins pipeline below, so the setting's value
            // at construction decides whether that pipeline ever checks.
            var checkDisabledAddins = this.notificationsSettingsAdapter.IsCheckDisabledAddinsEnabled();

            // Each tab type may appear at most once across both lists, because ShowTab looks tabs
            // up with SingleOrDefault, which throws on several matches.
            this.availableDocumentsTabs = new List<INotificationAreaDocumentListViewModel>();
            this.availableTabs = new List<INotificationAreaTabViewModel>();

            GroupedByDateNotificationsViewModel = groupedByDateNotificationsViewModel;
            ResourcesToRelease.AddResource(GroupedByDateNotificationsViewModel);
            availableDocumentsTabs.Add(GroupedByDateNotificationsViewModel);

            CachedDocumentsListViewModel = cachedDocumentsListViewModel;
            ResourcesToRelease.AddResource(CachedDocumentsListViewModel);
            availableDocumentsTabs.Add(CachedDocumentsListViewModel);
            HomeDocumentsListViewModel = homeDocumentsListViewModel;
            ResourcesToRelease.AddResource(HomeDocumentsListViewModel);
            availableDocumentsTabs.Add(HomeDocumentsListViewModel);
            // The document lists are copied into availableTabs before the import tab is added, so
            // availableTabs ends with the import tab.
            availableTabs.AddRange(availableDocumentsTabs);

            DocumentImportTabViewModel = documentImportTabViewModel;
            ResourcesToRelease.AddResource(DocumentImportTabViewModel);

            availableTabs.Add(DocumentImportTabViewModel);

            // Initial menu state is the go-offline variant; UpdateOfflineModeState switches
            // header, enabled state and tooltip once offline mode is reported.
            SwitchOfflineModeMenuItemHeader = Resources.GoOfflineMenuItemHeader;
            IsSwitchOfflineModeMenuItemEnabled = true;

            // Network is assumed available until a SystemInternetConnectionStateChangedMessage
            // says otherwise.
            isNetworkAvailable = true;

            // Read once; IsLocalFolderLinksVisible is get-only and never re-evaluated.
            IsLocalFolderLinksVisible = !localFoldersAccessSettings.GetLocalFolderLinksDisabled();

            //***********************************************************
            //*********************** Subscriptions **********************
            //***********************************************************

            this.ObservableForProperty(vm => vm.IsInternetConnected)
                .Select(a => a.Value)
                .SubscribeSafe(value =>
                {
                    // Every tab mirrors the combined flag in IsOnlineMode; on going offline,
                    // document-list tabs also refresh echo existence info unless the
                    // grouped-by-date list is still loading, and that one check gates all tabs.
                    // The import tab is skipped because the cast yields null.
                    availableTabs.ForEach(i =>
                    {
                        i.IsOnlineMode = value;
                        if (!value && !GroupedByDateNotificationsViewModel.IsDocumentCollectionLoading)
                        {
                            (i as INotificationAreaDocumentListViewModel)?.UpdateEchoExistenceInfo();
                        }
                    });
                }, this.exceptionLogger).DisposeWith(this);

            this.eventStream.Of<ActivityCenterNameEditorActivativitedMessage>().SubscribeUISafe(message =>
            {
                // Stores the editor from the message so the view can bind to the name editor
                // currently being used.
                ActiveNameEditorViewModel = message.NameEditorViewModel;
            }, this.exceptionLogger).DisposeWith(this);

            this.eventStream.Of<EchoingStateMessage>().SubscribeUISafe(echoingStateMessage =>
            {
                var state = echoingStateMessage.State;
                // LoginAccepted shows login and enables the menu, ConnectedWithLogin hides login
                // and enables the menu, and any other state hides login and disables the menu.
                ShowLogin = state == EchoingState.LoginAccepted;
                IsContextMenuEnabled = state == EchoingState.ConnectedWithLogin ||
                                       state == EchoingState.LoginAccepted;
                if (state == EchoingState.LoginAccepted)
                {
                    // The browser engine is pre-initialized only on LoginAccepted, not on
                    // ConnectedWithLogin.
                    webBrowserHelper.PreInitializeEoEngineIfNeeded();
                }
            }, this.exceptionLogger).DisposeWith(this);

            this.eventStream.Of<OnlineStateChangedMessage>().SubscribeUISafe(onlineStateMessage =>
            {
                // The flag is stored and IsInternetConnected recomputed before OnlineStateChanged
                // runs, so the combined value reflects this message before document lists load or
                // refresh.
                isEchoClientOnlineState = onlineStateMessage.IsOnline;
                UpdateIsInternetConnectedState();
                OnlineStateChanged(onlineStateMessage);
            }, exceptionLogger).DisposeWith(this);

            // Each auto-update status message sets the flag again: true only for StartIsAvailable
            // while the manager allows the notification, false for any other status.
            this.eventStream.Of<AutoUpdateStatusMessage>().Select(i => i.State == AutoUpdateState.StartIsAvailable && autoUpdateManager.ShowNewVersionAvailableNotification)
                .SubscribeSafe(i => IsNewVersionAvailable = i, exceptionLogger).DisposeWith(this);

            this.eventStream.Of<OpenDocumentsWarningStatusMessage>().SubscribeUISafe
                (OnOpenDocumentsWarningStatus, this.exceptionLogger).DisposeWith(this);

            showLogoutPropertyHelper = this.WhenAnyValue(vm => vm.ShowLogin).Select(value => !value).ToProperty(this, vm => vm.ShowLogout);

            this.eventStream.Of<LogoutMessage>().SubscribeUISafe(_ =>
            {
                // Pending list loads are cancelled and wasLoadingTriggered is reset, so the next
                // online message after a new login starts loading again.
                availableDocumentsTabs.ForEach(i => i.CancelDocumentListLoading());
                IsDocumentsAreaVisible = false;
                wasLoadingTriggered = false;
            }, this.exceptionLogger).DisposeWith(this);

            // Each menu command runs its private handler through OnExecuteCompletedSafe, with
            // exceptions passed to the exception logger.
            OpenSettingsCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => OpenSettings(), this.exceptionLogger);
            GoToHelpCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => GoToHelp(), this.exceptionLogger);
            ReportProblemCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ReportProblem(), this.exceptionLogger);
            AboutCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => About(), this.exceptionLogger);
            LogoutCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => Logout(), this.exceptionLogger);
            ViewEchoCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ViewEcho(), this.exceptionLogger);
            RefreshSessionCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => RefreshSession(), this.exceptionLogger);
            OpenZentaNorCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => OpenZentaNor(), this.exceptionLogger);
            RefreshViewIfDisplayedDocumentsNumberChangedCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => RefreshViewIfDisplayedDocumentsNumberChanged(), this.exceptionLogger);
            InstallNewVersionCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => InstallNewVersion(), this.exceptionLogger);

            // These two commands have no handler of their own; they only feed the add-ins check
            // pipeline below.
            ActivityCenterOpenedCommand = ReactiveCommand.Create();
            ActivityCenterLoadedCommand = ReactiveCommand.Create();

            // The command parameter is passed on as the tab type, and a leave confirmation is
            // requested when the secured link options are shown.
            TabClicked = ReactiveCommand.Create().OnExecuteCompletedSafe(tab => ShowTab(tab, true), this.exceptionLogger);

            CheckInternetConnectionStatusCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => CheckInternetConnectionState(), this.exceptionLogger);

            // On each open or load, when the check is enabled, the notification is hidden and
            // CheckCurrentAddinsState runs on the async scheduler; Switch drops results of older
            // checks, so only the latest check sets visibility on the UI thread.
            Observable.Merge(ActivityCenterOpenedCommand, ActivityCenterLoadedCommand)
                .Where(_ => checkDisabledAddins)
                .Do(_ => IsAddinsDisabledNotificationVisible = false)
                .Select(_ => Observable.Start(() => addinActivationAdapter.CheckCurrentAddinsState(), asyncSchedulerInstance))
                .Switch()
                .SubscribeUISafe(areSomeAddinsDisabled => IsAddinsDisabledNotificationVisible = areSomeAddinsDisabled, exceptionLogger)
                .DisposeWith(this);

            ShowDisabledAddinCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
                    eventStream.Push(new ShowDisabledAddinsWindowMessage()),
                exceptionLogger);

            ShowOpenDocumentsWarningCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
                    eventStream.Push(new ShowOpenDocumentsWarningWindow()),
                exceptionLogger);

            connectionMonitor.ConnectionStateChangedObservable.SubscribeSafe(connectionState =>
            {
                // Only the Connected state counts as connected; any other state makes the combined
                // flag false after the recompute.
                IsConnectedToZentaNor = connectionState == ConnectionToZentaNorState.Connected;
                UpdateIsInternetConnectedState();
            }, this.exceptionLogger).DisposeWith(this);

            SaveActivityCenterViewPropertiesAndExitCommand = ReactiveCommand.Create();

            SaveActivityCenterViewPropertiesAndExitCommand.SubscribeUISafe(_ =>
            {
                // Falls back to the last active tab when none is active, which is the case while
                // the secured link options are shown.
                DialogVisualParameters.Tab = ActiveDocumentsTab?.ActivityCenterTabType ?? lastActiveTab?.ActivityCenterTabType;
                userSettingsAdapter.SaveActivityCenterViewProperties(DialogVisualParameters);
                // Executed with a null parameter after the settings are saved; ExitCommand has a
                // public setter and is not created in this constructor.
                ExitCommand.Execute(null);
            }, this.exceptionLogger).DisposeWith(this);

            CreateUnprotectedDbVersionCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => CreateUnprotectedDbVersion(), this.exceptionLogger);
            // Loaded before choosing the default tab: the echoing setting's default tab wins,
            // otherwise the saved tab is used only if a visible tab has that type, else
            // GroupedByDate.
            DialogVisualParameters = userSettingsAdapter.LoadActivityCenterViewProperties();
            var defaultTab = echoingSettings.ActivityCenterDefaultTabSetting ?? GetAvailableTabType(DialogVisualParameters?.Tab);
            // No leave confirmation is requested, so the tab is selected directly.
            ShowTab(defaultTab, false);
            pinOnStartup = notificationsSettingsAdapter.PinActivityCenterOnStartup;

            // Can execute only while IsOfflineMode is false; the command parameter is turned into
            // the file path with ToString.
            UploadFileCommand = ReactiveCommand
                .Create(this.WhenAnyValue(viewModel => viewModel.IsOfflineMode).Select(x => !x))
                .OnExecuteCompletedSafe(filePath => UploadFileToZentaNor(filePath.ToString()), this.exceptionLogger);

            this.eventStream.Of<OfflineModeChangedMessage>().SubscribeUISafe(message =>
            {
                // Stores the flag, then recomputes both the combined connection flag and the
                // offline menu item state.
                IsOfflineMode = message.IsOfflineMode;
                UpdateIsInternetConnectedState();
                UpdateOfflineModeState();
            }, this.exceptionLogger).DisposeWith(this);

            this.eventStream.Of<SystemInternetConnectionStateChangedMessage>().SubscribeUISafe(message =>
            {
                this.isNetworkAvailable = message.IsInternetConnected;
                // Registers this view model with the connection monitor under the message id
                // before recomputing the connection state and menu.
                this.connectionMonitor.AddConnectionStateSubscriber(nameof(NotificationAreaViewModel), message.Id);
                UpdateIsInternetConnectedState();
                UpdateOfflineModeState();
            }, this.exceptionLogger).DisposeWith(this);

            SwitchOfflineModeCommand = ReactiveCommand.Create(this.WhenAnyValue(viewModel => viewModel.IsSwitchOfflineModeMenuItemEnabled)).OnExecuteCompletedSafe(_ =>
                {
                    // Toggles based on the manager's own offline state, not the IsOfflineMode
                    // property; this handler does not change IsOfflineMode, which follows the
                    // OfflineModeChangedMessage subscription.
                    offlineModeManager.SwitchOfflineMode(!offlineModeManager.IsOfflineMode());
                },
                exceptionLogger);

            this.eventStream.Of<SwitchToSecuredLinkOptionsMessage>().SubscribeUISafe(message =>
            {
                // The active tab is cleared but lastActiveTab is kept, so leaving the options or
                // saving the view properties restores the previous tab.
                ActiveDocumentsTab = null;
                ActiveDocumentsTabType = null;
                SecuredLinkOptionsViewModel.SetLinks(message.DocumentLinks);
                IsSecuredLinkOptionsVisible = true;
            }, this.exceptionLogger).DisposeWith(this);
        }

        public SecuredLinkOptionsViewModel SecuredLinkOptionsViewModel => securedLinkOptionsViewModel;

        public ConfirmLeavingViewModel ConfirmLeavingViewModel { get; }

        public bool IsSecuredLinkOptionsVisible
        {
            get { return isSecuredLinkOptionsVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref isSecuredLinkOptionsVisible, value);
            }
        }

        public LoginOperationViewModel LoginOperationViewModel { get; }

        public SwitchToOnlineModePopupViewModel SwitchToOnlineModePopupViewModel { get; }

        public INotificationAreaDocumentListViewModel GroupedByDateNotificationsViewModel { get; }

        public INotificationAreaDocumentListViewModel CachedDocumentsListViewModel { get; }

        public INotificationAreaDocumentListViewModel HomeDocumentsListViewModel { get; }

        public INotificationAreaTabViewModel DocumentImportTabViewModel { get; }

        public INotificationAreaTabViewModel ActiveDocumentsTab
        {
            get { return activeDocumentsTab; }
            set
            {
                this.RaiseAndSetIfChanged(ref activeDocumentsTab, value);
            }
        }

        public ActivityCenterTab? ActiveDocumentsTabType
        {
            get { return activeDocumentsTabType; }
            set
            {
                this.RaiseAndSetIfChanged(ref activeDocumentsTabType, value);
            }
        }

        /// <value> The open settings command.</value>
        public IReactiveCommand<object> OpenSettingsCommand { get; set; }

        public IReactiveCommand<object> GoToHelpCommand { get; set; }

        public IReactiveCommand<object> ReportProblemCommand { get; set; }

        public IReactiveCommand<object> AboutCommand { get; set; }

        public IReactiveCommand<object> ViewEchoCommand { get; set; }

        public IReactiveCommand<object> ExitCommand { get; set; }

        public bool IsContextMenuEnabled
        {
            get { return isContextMenuEnabled; }
            set
            {
                this.RaiseAndSetIfChanged(ref isContextMenuEnabled, value);
            }
        }

        public IReactiveCommand<object> LogoutCommand { get; set; }

        public bool ShowLogin
        {
            get { return showLogin; }
            set
            {
                this.RaiseAndSetIfChanged(ref showLogin, value);
            }
        }

        public bool ShowLogout => showLogoutPropertyHelper.Value;

        public bool IsNewVersionAvailable
        {
            get { return isNewVersionAvailable; }
            private set
            {
                this.RaiseAndSetIfChanged(ref isNewVersionAvailable, value);
            }
        }

        public bool IsDocumentsAreaVisible
        {
            get { return isDocumentsAreaVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref isDocumentsAreaVisible, value);
            }
        }

        public bool IsInternetConnected
        {
            get { return isInternetConnected; }
            set
            {
                this.RaiseAndSetIfChanged(ref isInternetConnected, value);
            }
        }

        public bool IsAddinsDisabledNotificationVisible
        {
            get { return isAddinsDisabledNotificationVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref isAddinsDisabledNotificationVisible, value);
            }
        }

        public bool IsOpenedDocumentsNotificationVisible
        {
            get { return isOpenedDocumentsNotificationVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref isOpenedDocumentsNotificationVisible, value);
            }
        }

        public EntryNameViewModel ActiveNameEditorViewModel
        {
            get { return activeNameEditorViewModel; }
            set
            {
                this.RaiseAndSetIfChanged(ref activeNameEditorViewModel, value);
            }
        }

        public bool IsConnectedToZentaNor
        {
            get { return isConnectedToZentaNor; }
            set
            {
                this.RaiseAndSetIfChanged(ref isConnectedToZentaNor, value);
            }
        }

        public ActivityCenterVisualParameters DialogVisualParameters
        {
            get { return dialogVisualParameters; }
            set
            {
                this.RaiseAndSetIfChanged(ref dialogVisualParameters, value);
            }
        }

        public bool PinOnStartup => pinOnStartup;

        public IReactiveCommand<object> TabClicked { get; set; }

        public IReactiveCommand<object> OpenZentaNorCommand { get; set; }

        public IReactiveCommand<object> RefreshViewIfDisplayedDocumentsNumberChangedCommand { get; set; }

        public IReactiveCommand<object> InstallNewVersionCommand { get; private set; }

        public ReactiveCommand<object> RefreshSessionCommand { get; private set; }

        public IReactiveCommand<object> ShowDisabledAddinCommand { get; set; }

        public IReactiveCommand<object> ShowOpenDocumentsWarningCommand { get; set; }

        /// <summary>
        /// Triggers when the activity center window has been opened and all fields are initialized
        /// </summary>
        public IReactiveCommand<object> ActivityCenterOpenedCommand { get; set; }

        /// <summary>
        /// Triggers when the notification area has been loaded
        /// </summary>
        public IReactiveCommand<object> ActivityCenterLoadedCommand { get; set; }

        public IReactiveCommand<object> SaveActivityCenterViewPropertiesAndExitCommand { get; set; }

        public IReactiveCommand<object> CreateUnprotectedDbVersionCommand { get; private set; }

        public IReactiveCommand<object> UploadFileCommand { get; private set; }

        public IReactiveCommand<object> SwitchOfflineModeCommand { get; private set; }

        public IReactiveCommand<object> CheckInternetConnectionStatusCommand { get; private set; }

        public bool IsSwitchOfflineModeMenuItemEnabled
        {
            get { return isSwitchOfflineModeMenuItemEnabled; }
            private set
            {
                this.RaiseAndSetIfChanged(ref isSwitchOfflineModeMenuItemEnabled, value);
            }
        }

        public string SwitchOfflineModeMenuItemToolTip
        {
            get { return switchOfflineModeMenuItemToolTip; }
            private set
            {
                this.RaiseAndSetIfChanged(ref switchOfflineModeMenuItemToolTip, value);
            }
        }

        public string SwitchOfflineModeMenuItemHeader
        {
            get { return switchOfflineModeMenuItemHeader; }
            private set
            {
                this.RaiseAndSetIfChanged(ref switchOfflineModeMenuItemHeader, value);
            }
        }

        public bool IsOfflineMode
        {
            get { return isOfflineMode; }
            set
            {
                this.RaiseAndSetIfChanged(ref isOfflineMode, value);
            }
        }

        public bool IsLocalFolderLinksVisible { get; }

        /// <summary>
        /// Evaluated on each read and raises no change notification.
        /// </summary>
        public bool IsOfflineModeMenuItemVisible => !echoingSettings.DisableManualOffline;

        /// <summary>
        /// Forces a fresh check: the monitor's cached state is invalidated, then read back and
        /// combined with the other flags.
        /// </summary>
        private void CheckInternetConnectionState()
        {
            connectionMonitor.InvalidateInternetConnectionState();
            IsConnectedToZentaNor = connectionMonitor.GetCurrentConnectionState() == ConnectionToZentaNorState.Connected;
            UpdateIsInternetConnectedState();
            UpdateOfflineModeState();
            // Raised explicitly because RaiseAndSetIfChanged does not notify when the value is
            // unchanged, and bindings should still re-read after a manual check.
            this.RaisePropertyChanged(nameof(IsInternetConnected));
        }

        private void UpdateIsInternetConnectedState()
        {
            // All four inputs must hold; for example, connected with network and online mode but
            // no online echo client message yet gives false.
            IsInternetConnected = IsConnectedToZentaNor && isNetworkAvailable && !IsOfflineMode && isEchoClientOnlineState;
        }

        private void UpdateOfflineModeState()
        {
            // In offline mode the go-online item is enabled only while the network is available
            // and shows the cannot-go-online tooltip; online mode always enables the go-offline
            // item.
            if (IsOfflineMode)
            {
                SwitchOfflineModeMenuItemHeader = Resources.GoOnlineMenuItemHeader;
                IsSwitchOfflineModeMenuItemEnabled = isNetworkAvailable;
                SwitchOfflineModeMenuItemToolTip = Resources.CannotGoOnlineToolTip;
            }
            else
            {
                SwitchOfflineModeMenuItemHeader = Resources.GoOfflineMenuItemHeader;
                IsSwitchOfflineModeMenuItemEnabled = true;
            }
        }

        /// <summary>
        /// Returns the requested type only when some tab of that type is visible; a null type or a
        /// hidden or unknown tab gives GroupedByDate.
        /// </summary>
        private ActivityCenterTab GetAvailableTabType(ActivityCenterTab? tab)
        {
            if (tab != null && availableTabs.Any(x => (x.ActivityCenterTabType == tab.Value) && x.IsVisible))
            {
                return tab.Value;
            }

            return ActivityCenterTab.GroupedByDate;
        }

        private void OnOpenDocumentsWarningStatus(OpenDocumentsWarningStatusMessage openedStatusWarningMessage)
        {
            IsOpenedDocumentsNotificationVisible = openedStatusWarningMessage.IsAnyWarning;
        }

        private void InstallNewVersion()
        {
            // Only an explicit Yes starts the download and install; No or closing the box does
            // nothing.
            if (dialogFactory.ShowMessageBox(Resources.InstallNewVersionConfirmation, Resources.ConfirmationDialogCaption,
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None,
                    false) == MessageBoxResult.Yes)
            {
                autoUpdateManager.StartDownloadAndInstall();
            }
        }

        private void UploadFileToZentaNor(string filePath)
        {
            // A file that fails the check gets an error box with the helper's message and no
            // dialog.
            if (!fileInfoHelper.CheckFileCanBeUploaded(filePath, out var errorMessage))
            {
                dialogFactory.ShowMessageBox(errorMessage, Resources.ZentaNorMessageBoxCaption,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var viewModel = injectionContainer.Resolve<UploadFileContainerSelectionDialogViewModel>();
            // Email data is read from the file with read exceptions passed to the logger, and
            // handed with the path to the container selection dialog.
            viewModel.Initialize(filePath, emailDataReader.ReadEmailDataSafe(filePath, ex => exceptionLogger.Log(ex)));

            dialogFactory.ShowDialog<ContainerSelectionDialog>(viewModel)
                         .NullCheck(x => x.Value);
        }

        private void OnlineStateChanged(OnlineStateChangedMessage onlineStateMessage)
        {
            // Loading starts only on the first online message with a non-blank current user id;
            // without one wasLoadingTriggered stays false, so a later online message tries again.
            if (onlineStateMessage.IsOnline && wasLoadingTriggered == false)
            {
                if (!string.IsNullOrWhiteSpace(userAdapter.GetCurrentUserId()?.Result))
                {
                    wasLoadingTriggered = true;
                    IsDocumentsAreaVisible = true;
                    availableDocumentsTabs.ForEach(i => i.StartDocumentsListLoading());
                }
            }
            else if (!onlineStateMessage.IsOnline && !GroupedByDateNotificationsViewModel.IsDocumentCollectionLoading)
            {
                availableDocumentsTabs.ForEach(i => i.UpdateEchoExistenceInfo());
            }
        }

        private void RefreshSession()
        {
            authenticationStorageAdapter.ClearAccessTokensData();
        }

        private void RefreshViewIfDisplayedDocumentsNumberChanged()
        {
            // The configured count is read from settings on each execution and applied to every
            // document list.
            var itemsNumber = notificationsSettingsAdapter.GetNotificationDocumentsNumber();
            availableDocumentsTabs.ForEach(i=>i.SetMaxItemsNumberAndReorderElements(itemsNumber));
        }

        private void OpenSettings()
        {
            dialogFactory.ShowDialog<SettingsWindow>(injectionContainer.Resolve<SettingsViewModel>());
        }

        private void GoToHelp()
        {
            processesHelper.StartProcess(GO_TO_HELP_LINK);
        }

        private void ReportProblem()
        {
            dialogFactory.ShowDialog<ReportProblemWindow>(injectionContainer.Resolve<ReportProblemViewModel>());
        }

        private void About()
        {
            dialogFactory.ShowDialog<AboutWindow>(null);
        }

        private void ViewEcho()
        {
            var currentCacheFolderPath = fileCacheManager.CurrentCacheFolderPath;
            // A non-empty cache folder path is opened directly; otherwise the root folder is used.
            if (!string.IsNullOrEmpty(currentCacheFolderPath))
            {
                processesHelper.StartProcess(currentCacheFolderPath);
            }
            else
            {
                var rootFolder = FileSystemPathsProvider.GetRootFolder(echoingSettings);
                var directories = System.IO.Directory.GetDirectories(rootFolder);
                // With exactly one subfolder under the root, that subfolder is opened; with none
                // or several, the root itself is opened.
                processesHelper.StartProcess(directories.Length == 1
                    ? directories.Single()
                    : rootFolder);
            }
        }

        private void Logout()
        {
            // A null result leads to a general logout confirmation that defaults to No, false
            // cancels the logout, and true proceeds without a second prompt.
            var confirmationForStopUploadingDocuments = notifyAboutOngoingUploads.ConfirmStopUploadingDocuments(true);
            if (confirmationForStopUploadingDocuments == null)
            {
                if (!messageProvider.ShowConfirmation(
                    Resources.LogoutConfirmation,
                    Resources.ProductNameTitle,
                    MessageBoxResult.No))
                {
                    return;
                }
            }
            else if (confirmationForStopUploadingDocuments == false)
            {
                return;
            }

            // Waits for the events upload to finish before the LogoutMessage is pushed, so the
            // upload completes before logout handling starts.
            splunkEventsUploader.Upload().Wait();

            eventStream.Push(new LogoutMessage());
        }

        private void OpenZentaNor()
        {
            var currentSettings = hostSettingsProvider.GetCurrentSettings();
            // Always uses HTTPS; the host text comes from the settings Name through
            // ZENTANOR_URL_FORMAT.
            var builder = new UriBuilder
            {
                Host = string.Format(ZENTANOR_URL_FORMAT, currentSettings.Name),
                Scheme = Uri.UriSchemeHttps
            };

            var repoId = loginSettings.LoginRepoID;
            if (!string.IsNullOrEmpty(repoId))
            {
                // For repo id "abc" the query is set to the WHR_PARAMETER text with "abc" filled
                // in; an empty id leaves the query unset.
                builder.Query = string.Format(WHR_PARAMETER, repoId);
            }

            processesHelper.StartProcess(builder.Uri.ToString());
        }

        private void CreateUnprotectedDbVersion()
        {
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                Filter = Resources.LiteDbFilesFilter,
                Title = Resources.SaveUnprotectedDbVersionDialogTitle,
                FileName = Resources.UnprotectedDbVersionDefaultName
            };

            // Only an OK result pushes the message with the chosen path; cancelling does nothing.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                eventStream.Push(new CreateUnprotectedDbVersionMessage
                {
                    FilePath = saveFileDialog.FileName
                });
            }
        }

        /// <summary>
        /// The tab is passed as object so command parameters can be used directly; it is cast to
        /// ActivityCenterTab, so a null or non-enum value cannot be selected.
        /// </summary>
        public void ShowTab(object tab, bool showLeaveConfirmation)
        {
            // While the secured link options are shown and confirmation is requested, the prompt
            // is shown instead and the tab change waits for the user's choice.
            if (IsSecuredLinkOptionsVisible && showLeaveConfirmation)
            {
                // Earlier subscriptions are disposed first so an older target tab does not also
                // react to this prompt.
                leaveCommandSubscription?.Dispose();
                leaveCommandSubscription = ConfirmLeavingViewModel.LeaveCommand.SubscribeUISafe(_ =>
                {
                    IsSecuredLinkOptionsVisible = false;
                    ConfirmLeavingViewModel.IsVisible = false;
                    // Leaving hides the options and the prompt, then selects the requested tab
                    // again without confirmation.
                    ShowTab(tab, false);
                }, exceptionLogger);

                cancelLeavingSubscription?.Dispose();
                cancelLeavingSubscription = ConfirmLeavingViewModel.ContinueCommand.SubscribeUISafe(_ =>
                {
                    // Continuing keeps the options visible, clears the tab selection and hides the
                    // prompt.
                    ActiveDocumentsTab = null;
                    ActiveDocumentsTabType = null;
                    ConfirmLeavingViewModel.IsVisible = false;
                }, exceptionLogger);

                ConfirmLeavingViewModel.IsVisible = true;
                return;
            }
            IsSecuredLinkOptionsVisible = false;
            // Yields null when no tab has this type and throws when more than one does.
            ActiveDocumentsTab = availableTabs.SingleOrDefault(i => i.ActivityCenterTabType == (ActivityCenterTab)tab);
            ActiveDocumentsTabType = ActiveDocumentsTab?.ActivityCenterTabType;
            // Updated even when no tab matched, so a later return or save then has no tab to fall
            // back to.
            lastActiveTab = ActiveDocumentsTab;
        }
    }
}

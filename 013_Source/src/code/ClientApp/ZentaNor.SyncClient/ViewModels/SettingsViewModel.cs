/*
 * Loads proxy, region host, activity-list email, auto-update and circuit-breaker settings into
 * bindable properties for a settings dialog, and writes them back when the save command runs, then
 * closes the dialog. Subscriptions set up in the constructor keep dependent properties in step.
 * Proxy option changes re-trigger host and port validation, auto-update toggles are written
 * straight into the settings object and enable or disable the update controls, and a triggered
 * circuit breaker locks its settings. Other commands reset suppressed notifications on a
 * background task, check for a new version, open the region dialog, and export the user's unsynced
 * local items to a CSV file in Documents. Proxy host and port are validated through IDataErrorInfo
 * only in Manual mode.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.Messages;
using ZentaNor.SyncClient.Infrastructure.Models;
using ZentaNor.SyncClient.Properties;
using ZentaNor.SyncClient.Views;
using Microsoft.Practices.Unity;
using ReactiveUI;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IUserSettingsAdapter = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IUserSettingsAdapter;
using AutoUpdateState = ZentaNor.Client.Common.Contracts.Enums.AutoUpdateState;

namespace ZentaNor.SyncClient.ViewModels
{
    public class SettingsViewModel : DialogReactiveObject, IDataErrorInfo, IDisposable
    {
        /// <summary>
        /// Highest 16-bit port number; the indexer reports any larger ProxyPort as an error.
        /// </summary>
        private const int MaxPortNumber = 65535;
        /// <summary>
        /// Fixed file name for the CSV export; it is combined with the Documents folder path and
        /// also shown in the confirmation text.
        /// </summary>
        private const string UnSyncedLocalContentDocumentName = "Unsynced Local Content.csv";

        private readonly IUnityContainer unityContainer;
        private readonly IDialogFactory dialogFactory;
        private readonly IHostSettings hostSettings;
        private readonly IProxySettings proxySettings;
        private readonly IUserSettingsAdapter userSettingsAdapter;
        private readonly INdSyncStorage ndSyncStorage;
        private readonly IEventStream globalEvents;
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly IAutoUpdateSettings autoUpdateSettings;
        private readonly ICircuitBreakerStateManager circuitBreakerStateManager;
        private readonly ICircuitBreakerSettingsAdapter circuitBreakerSettingsAdapter;
        private readonly ISuspiciousActivitiesManager suspiciousActivitiesManager;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly INdSyncProcessesHelper processesHelper;
        private readonly IFileSystemOperationHelper fileSystemOperationHelper;
        /// <summary>
        /// Created once from the stored host; its Name is refreshed by SetDefaultValues and after
        /// the region dialog returns.
        /// </summary>
        private readonly HostViewModel currentHostViewModel;
        /// <summary>
        /// Driven by ReenableNotificationsCommand.IsExecuting, so the button state is recomputed
        /// each time a reset finishes.
        /// </summary>
        private readonly ObservableAsPropertyHelper<bool> isReenableNotificationsEnabled;
        private readonly IShowUnsyncedLocalContentSettings showUnsyncedLocalContentSettings;
        private readonly ILocalNotSyncedItemsProvider localNotSyncedItemsProvider;
        private readonly IActionLogger actionLogger;
        /// <summary>
        /// Snapshot taken at construction. The AutoUpdateDisabled subscription writes
        /// AutoUpdateEnabled immediately, so SaveAutoUpdateSettings compares against this value to
        /// tell whether the user flipped it during this dialog.
        /// </summary>
        private readonly bool autoUpdateEnabledInitialSetting;
        /// <summary>
        /// Stays null when no current user info is available, which makes IsUserLoggedIn false and
        /// turns the user-specific save and reset steps into no-ops.
        /// </summary>
        private readonly string currentUserId;
        private bool includeEmailsInTheActivityList;
        private ProxyOptions selectedProxyOption;
        private string selectedProxyHost;
        private int selectedProxyPort;
        private string userName;
        private string checkUpdateTitle;
        private bool checkUpdateControlEnabled;
        private bool promptForAutomaticUpdates;
        private bool isPromptForUpdatesControlEnabled;
        private bool autoUpdateDisabled;
        private bool isAutoUpdateInfoLoading;
        private bool canChangeEnabledStateOfCircuitBreaker;
        private int circuitBreakerActivitiesNumber;
        private bool canChangeCircuitBreakerActivitiesNumber;
        private int circuitBreakerMinutesNumber;
        private bool canChangeCircuitBreakerMinutesNumber;

        public SettingsViewModel(
            IUnityContainer unityContainer,
            IDialogFactory dialogFactory,
            IUserAdapter userAdapter,
            IExceptionLogger exceptionLogger,
            IEventStream globalEvents,
            IHostSettings hostSettings,
            IProxySettings proxySettings,
            IUserSettingsAdapter userSettingsAdapter,
            IAutoUpdateManager autoUpdateManager,
            IAutoUpdateSettings autoUpdateSettings,
            ICircuitBreakerStateManager circuitBreakerStateManager,
            ICircuitBreakerSettingsAdapter circuitBreakerSettingsAdapter,
            ISuspiciousActivitiesManager suspiciousActivitiesManager,
            INdSyncStorage ndSyncStorage,
            IEnvironmentHelper environmentHelper,
            INdSyncProcessesHelper processesHelper,
            IFileSystemOperationHelper fileSystemOperationHelper,
            IShowUnsyncedLocalContentSettings showUnsyncedLocalContentSettings,
            ILocalNotSyncedItemsProvider localNotSyncedItemsProvider,
            IActionLogger actionLogger)
        {
            this.unityContainer = unityContainer;
            this.dialogFactory = dialogFactory;
            this.hostSettings = hostSettings;
            this.proxySettings = proxySettings;
            this.globalEvents = globalEvents;
            // Proxy values are copied into local fields so edits stay in the view model until
            // SaveProxySettings assigns them.
            currentHostViewModel = new HostViewModel(hostSettings.Host);
            selectedProxyOption = proxySettings.ProxyOptionSetting;
            selectedProxyHost = proxySettings.ProxyHost;
            selectedProxyPort = proxySettings.ProxyPort;
            this.userSettingsAdapter = userSettingsAdapter;
            this.autoUpdateManager = autoUpdateManager;
            this.autoUpdateSettings = autoUpdateSettings;
            this.circuitBreakerStateManager = circuitBreakerStateManager;
            this.circuitBreakerSettingsAdapter = circuitBreakerSettingsAdapter;
            this.suspiciousActivitiesManager = suspiciousActivitiesManager;
            this.ndSyncStorage = ndSyncStorage;
            this.exceptionLogger = exceptionLogger;
            this.environmentHelper = environmentHelper;
            this.processesHelper = processesHelper;
            this.fileSystemOperationHelper = fileSystemOperationHelper;
            this.showUnsyncedLocalContentSettings = showUnsyncedLocalContentSettings;
            this.localNotSyncedItemsProvider = localNotSyncedItemsProvider;
            this.actionLogger = actionLogger;

            // The indexer only validates host and port when the option is Manual, so bindings must
            // re-query both errors whenever the option changes.
            this.ObservableForProperty(x => x.ProxyOption)
                .Subscribe(_ =>
                    {
                        this.RaisePropertyChanged(nameof(ProxyHost));
                        this.RaisePropertyChanged(nameof(ProxyPort));
                    });

            // Must run before the reads below: it reloads the auto-update and circuit-breaker
            // stores, so the values read afterwards are the persisted ones.
            SetDefaultValues();

            // On logout the display name, host and reloaded settings fall back to defaults;
            // currentUserId is readonly and is left as it was.
            this.globalEvents
                .Of<LogoutMessage>()
                .SubscribeSafe(_ => OnLogout(), exceptionLogger);

            // Without a result the user name stays empty, so CurrentUserName shows the
            // not-logged-in text, and the email setting stays false.
            var userInfoResult = userAdapter.GetCurrentUserInfo();
            if (userInfoResult.HasResult)
            {
                var currentUser = userInfoResult.Result;
                currentUserId = currentUser.Id;
                includeEmailsInTheActivityList = userSettingsAdapter.ShouldIncludeEmailsInTheActivityCenter(currentUserId);
                CurrentUserName = currentUser.DisplayName;
            }

            // Example: stored AutoUpdateEnabled true gives AutoUpdateDisabled false, so
            // RefreshUpdateState maps the manager state to a title, and the prompt checkbox shows
            // the stored prompt value.
            autoUpdateEnabledInitialSetting = autoUpdateSettings.AutoUpdateEnabled;
            AutoUpdateDisabled = !autoUpdateEnabledInitialSetting;
            RefreshUpdateState();
            // Reads AutoUpdateDisabled, so it has to follow the assignment above.
            IsPromptForUpdatesControlEnabled = GetIsPromptForUpdatesControlEnabled();
            PromptForAutomaticUpdates = !AutoUpdateDisabled && autoUpdateSettings.PromptForAutomaticUpdates;

            // The filter is evaluated at each emission, so prompt changes reach the settings
            // object only while the control is enabled. WhenAnyValue also emits the current value
            // at once, which writes the just-loaded value back. Persisting happens later through
            // autoUpdateSettings.Save.
            this.WhenAnyValue(vm => vm.PromptForAutomaticUpdates)
                .Where(_ => IsPromptForUpdatesControlEnabled)
                .Subscribe(value => { autoUpdateSettings.PromptForAutomaticUpdates = value; });

            // The Where drops values that already match the store, so the initial emission is
            // ignored. Example: the user clears "disabled" while the store holds false. Then true
            // is written (if not read-only), the check button is enabled, prompt control
            // enablement is recomputed, and prompting is switched on. The prompt control is
            // recomputed before PromptForAutomaticUpdates is set so the subscription above sees
            // the new enabled state.
            this.WhenAnyValue(vm => vm.AutoUpdateDisabled)
                .Select(autoUpdateDisabledValue => !autoUpdateDisabledValue)
                .Where(autoUpdateEnabled => autoUpdateSettings.AutoUpdateEnabled != autoUpdateEnabled)
                .Subscribe(autoUpdateEnabled =>
                {
                    if (IsAutoUpdateDisabledControlEnabled)
                    {
                        autoUpdateSettings.AutoUpdateEnabled = autoUpdateEnabled;
                    }

                    CheckUpdateControlEnabled = autoUpdateEnabled;
                    IsPromptForUpdatesControlEnabled = GetIsPromptForUpdatesControlEnabled();
                    PromptForAutomaticUpdates = autoUpdateEnabled;
                });

            // Read after ReloadSettings ran in SetDefaultValues.
            IsCircuitBreakerEnabled = circuitBreakerSettingsAdapter.GetCircuitBreakerEnabledState();
            CanChangeEnabledStateOfCircuitBreaker = circuitBreakerSettingsAdapter.CanChangeCircuitBreakerEnabledState;
            CircuitBreakerActivitiesNumber = circuitBreakerSettingsAdapter.GetCircuitBreakerActivitiesNumber();
            CanChangeCircuitBreakerActivitiesNumber =
                circuitBreakerSettingsAdapter.CanChangeCircuitBreakerActivitiesNumber;
            CircuitBreakerMinutesNumber = circuitBreakerSettingsAdapter.GetCircuitBreakerMinutesNumber();
            CanChangeCircuitBreakerMinutesNumber =
                circuitBreakerSettingsAdapter.CanChangeCircuitBreakerMinutesNumber;

            // StartWith feeds the current trigger state, so a breaker that is already triggered
            // locks the settings as soon as the dialog opens. Only true values pass, so nothing
            // here unlocks the settings again.
            this.globalEvents
                .Of<CircuitBreakerStateMessage>()
                .Select(circuitBreakerStateMessage => circuitBreakerStateMessage.IsTriggered)
                .StartWith(circuitBreakerStateManager.IsTriggered)
                .Where(isCircuitBreakerTriggered => isCircuitBreakerTriggered)
                .SubscribeUISafe(_ => { DisableCircuitBreakerSettings(); }, exceptionLogger);

            // The can-execute stream is a single value fixed at construction, and the reset itself
            // runs on a thread-pool task.
            ReenableNotificationsCommand = ReactiveCommand.CreateAsyncTask(
                Observable.Return(IsUserLoggedIn),
                _ => Task.Run(() => { ResetNotifications(); }));

            // Failures of the reset task are logged here rather than left on ThrownExceptions
            // unobserved.
            ReenableNotificationsCommand.ThrownExceptions
                .Subscribe(ex => exceptionLogger.Log(ex));
            // Skip(1) drops IsExecuting's initial false, so recomputation happens only after an
            // execution ends. CanResetNotifications is then re-run to see whether anything is left
            // to reset, and the result is delivered on the main thread.
            isReenableNotificationsEnabled = ReenableNotificationsCommand.IsExecuting
                .Skip(1)
                .Where(isExecuting => !isExecuting)
                .Select(_ => CanResetNotifications())
                .ToProperty(
                    owner: this,
                    property: vm => vm.IsReenableNotificationsEnabled,
                    initialValue: IsUserLoggedIn && CanResetNotifications(),
                    scheduler: RxApp.MainThreadScheduler);

            SaveSettingsCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => SaveSettings(),
                exceptionLogger);
            // Unlike the save and check commands, this one is wired without the exception logger.
            ChangeRegionCommand = ReactiveCommand.Create().OnExecuteCompleted(_ => ChangeRegion());
            CheckUpdateCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => CheckUpdate(),
                exceptionLogger);
            ShowUnsyncedLocalContentCommand = ReactiveCommand.Create();
            // Observable.Start runs the export off the calling thread. Catch replaces a failure
            // with HandleCsvWritingFailure's empty sequence, so the confirmation only appears
            // after a successful write.
            ShowUnsyncedLocalContentCommand
                .Subscribe(_ => Observable
                    .Start(WriteToCsv)
                    .Catch((Exception ex) => HandleCsvWritingFailure(ex))
                    .SubscribeUISafe(__ => ShowCsvFileSavedConfirmation(), this.exceptionLogger));
        }

        public ReactiveCommand<object> ChangeRegionCommand { get; }

        public ReactiveCommand<System.Reactive.Unit> ReenableNotificationsCommand { get; }

        public ReactiveCommand<object> SaveSettingsCommand { get; }

        public ReactiveCommand<object> ShowUnsyncedLocalContentCommand { get; }

        public IReactiveCommand<object> CheckUpdateCommand { get; }

        public string CurrentUserName
        {
            // A null or whitespace name is displayed as the not-logged-in message; the field keeps
            // the raw value.
            get => string.IsNullOrWhiteSpace(userName) ? Resources.NotLoggedInMessage : userName;
            private set => this.RaiseAndSetIfChanged(ref userName, value);
        }

        public HostViewModel CurrentHost => currentHostViewModel;

        public ProxyOptions ProxyOption
        {
            get => selectedProxyOption;
            set => this.RaiseAndSetIfChanged(ref selectedProxyOption, value);
        }

        public string ProxyHost
        {
            get => selectedProxyHost;
            set => this.RaiseAndSetIfChanged(ref selectedProxyHost, value);
        }

        public int ProxyPort
        {
            get => selectedProxyPort;
            set => this.RaiseAndSetIfChanged(ref selectedProxyPort, value);
        }

        public bool IsReenableNotificationsEnabled => isReenableNotificationsEnabled.Value;

        public bool IsUserLoggedIn => !string.IsNullOrWhiteSpace(currentUserId);

        public bool IncludeEmailsInTheActivityList
        {
            get => includeEmailsInTheActivityList;
            set => this.RaiseAndSetIfChanged(ref includeEmailsInTheActivityList, value);
        }

        public string CheckUpdateTitle
        {
            get => checkUpdateTitle;
            set => this.RaiseAndSetIfChanged(ref checkUpdateTitle, value);
        }


        public bool CheckUpdateControlEnabled
        {
            get => checkUpdateControlEnabled;
            set => this.RaiseAndSetIfChanged(ref checkUpdateControlEnabled, value);
        }

        public bool PromptForAutomaticUpdates
        {
            get => promptForAutomaticUpdates;
            set => this.RaiseAndSetIfChanged(ref promptForAutomaticUpdates, value);
        }

        public bool IsPromptForUpdatesControlEnabled
        {
            get => isPromptForUpdatesControlEnabled;
            set => this.RaiseAndSetIfChanged(ref isPromptForUpdatesControlEnabled, value);
        }

        public bool AutoUpdateDisabled
        {
            get => autoUpdateDisabled;
            set => this.RaiseAndSetIfChanged(ref autoUpdateDisabled, value);
        }

        /// <summary>
        /// Evaluated on each read and raises no change notification; it is false when the
        /// AutoUpdateEnabled setting is read-only.
        /// </summary>
        public bool IsAutoUpdateDisabledControlEnabled =>
            !autoUpdateSettings.IsReadOnlySettings(nameof(IAutoUpdateSettings.AutoUpdateEnabled));

        public string Version => autoUpdateManager.InstalledVersion.ToString();

        public bool IsAutoUpdateInfoLoading
        {
            get => isAutoUpdateInfoLoading;
            private set => this.RaiseAndSetIfChanged(ref isAutoUpdateInfoLoading, value);
        }

        /// <summary>
        /// Plain auto-property with no change notification; it is set from the adapter in the
        /// constructor and otherwise only by the binding.
        /// </summary>
        public bool IsCircuitBreakerEnabled { get; set; }

        public bool CanChangeEnabledStateOfCircuitBreaker
        {
            get => canChangeEnabledStateOfCircuitBreaker;
            set => this.RaiseAndSetIfChanged(ref canChangeEnabledStateOfCircuitBreaker, value);
        }

        public int CircuitBreakerActivitiesNumber
        {
            get => circuitBreakerActivitiesNumber;
            set => this.RaiseAndSetIfChanged(ref circuitBreakerActivitiesNumber, value);
        }

        /// <summary>
        /// Bounds are read from the adapter on every get.
        /// </summary>
        public int CircuitBreakerActivitiesMinimumNumber => circuitBreakerSettingsAdapter.CircuitBreakerActivitiesMinimumNumber;

        public int CircuitBreakerActivitiesMaximumNumber => circuitBreakerSettingsAdapter.CircuitBreakerActivitiesMaximumNumber;

        public bool CanChangeCircuitBreakerActivitiesNumber
        {
            get => canChangeCircuitBreakerActivitiesNumber;
            set => this.RaiseAndSetIfChanged(ref canChangeCircuitBreakerActivitiesNumber, value);
        }

        public int CircuitBreakerMinutesNumber
        {
            get => circuitBreakerMinutesNumber;
            set => this.RaiseAndSetIfChanged(ref circuitBreakerMinutesNumber, value);
        }

        public int CircuitBreakerMinutesMinimumNumber => circuitBreakerSettingsAdapter.CircuitBreakerMinutesMinimumNumber;

        public int CircuitBreakerMinutesMaximumNumber => circuitBreakerSettingsAdapter.CircuitBreakerMinutesMaximumNumber;

        public bool ShowUnsyncedLocalContent => showUnsyncedLocalContentSettings.ShowUnsyncedLocalContentEnabled;

        public bool CanChangeCircuitBreakerMinutesNumber
        {
            get => canChangeCircuitBreakerMinutesNumber;
            set => this.RaiseAndSetIfChanged(ref canChangeCircuitBreakerMinutesNumber, value);
        }

        /// <summary>
        /// Set as a side effect of the indexer: the host error wins over the port error, and it is
        /// empty when the option is not Manual.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Example: option Manual, invalid host, port 70000. "ProxyHost" returns the host error,
        /// "ProxyPort" returns the port error, and Error holds the host error. Other column names
        /// return empty. With a valid host, "ProxyHost" returns null rather than empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Error = string.Empty;
                if (selectedProxyOption != ProxyOptions.Manual)
                {
                    return string.Empty;
                }

                var proxyHostError = !ProxyHelper.IsHostNameValid(selectedProxyHost)
                    ? Resources.InvalidUriExceptionError
                    : null;

                var proxyPortError = selectedProxyPort > MaxPortNumber
                    ? Resources.MaxPortNumberError
                    : null;

                Error = proxyHostError ?? proxyPortError;

                var errorsByPropertyName = string.Empty;
                switch (columnName)
                {
                    case nameof(ProxyHost):
                        errorsByPropertyName = proxyHostError;
                        break;
                    case nameof(ProxyPort):
                        errorsByPropertyName = proxyPortError;
                        break;
                }

                return errorsByPropertyName;
            }
        }

        /// <summary>
        /// Shared by construction and logout: clears the name, re-reads the host and reloads both
        /// settings stores.
        /// </summary>
        private void SetDefaultValues()
        {
            CurrentUserName = string.Empty;
            currentHostViewModel.Name = hostSettings.Host;
            autoUpdateSettings.Reload();
            circuitBreakerSettingsAdapter.ReloadSettings();
        }

        private void OnLogout()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// After ShowDialog returns, the host is re-read so the displayed name reflects any region
        /// chosen in that dialog.
        /// </summary>
        private void ChangeRegion()
        {
            actionLogger.Log(ActionTextHelper.UserActionChangeRegionMessage);
            var hostWindowViewModel = unityContainer.Resolve<HostWindowViewModel>();
            dialogFactory.ShowDialog<HostWindow>(hostWindowViewModel);
            currentHostViewModel.Name = hostSettings.Host;
        }

        /// <summary>
        /// The steps run in sequence and the dialog closes last, so an exception in any step leaves
        /// the dialog open.
        /// </summary>
        private void SaveSettings()
        {
            actionLogger.Log(ActionTextHelper.UserActionSaveSettingsMessage);

            SaveProxySettings();
            SaveIncludeEmailsInTheActivityListSetting();
            SaveAutoUpdateSettings();
            SaveCircuitBreakerSettings();

            CloseDialogCommand.Execute(null);
        }

        /// <summary>
        /// Only values that differ are assigned, with the host compared case-insensitively so a
        /// change in letter case alone is not assigned. Save runs in every case.
        /// </summary>
        private void SaveProxySettings()
        {
            actionLogger.Log(ActionTextHelper.UserActionSaveProxySettingsMessage);

            if (ProxyOption != proxySettings.ProxyOptionSetting)
            {
                proxySettings.ProxyOptionSetting = ProxyOption;
            }

            if (!ProxyHost.Equals(proxySettings.ProxyHost, StringComparison.OrdinalIgnoreCase))
            {
                proxySettings.ProxyHost = ProxyHost;
            }

            if (ProxyPort != proxySettings.ProxyPort)
            {
                proxySettings.ProxyPort = ProxyPort;
            }

            proxySettings.Save();
        }

        /// <summary>
        /// Does nothing for an anonymous user. Otherwise the value is stored for that user id and a
        /// reload message is pushed so recently synced lists re-read it, even when the value is
        /// unchanged.
        /// </summary>
        private void SaveIncludeEmailsInTheActivityListSetting()
        {
            if (!IsUserLoggedIn)
            {
                return;
            }

            userSettingsAdapter.SetIncludeEmailsInTheActivityCenter(
                currentUserId,
                IncludeEmailsInTheActivityList);

            globalEvents.Push(new ReloadRecentlySyncedDocumentListMessage());
        }

        /// <summary>
        /// Example: the initial snapshot is true and the user disables auto-update, so the store
        /// already holds false and Launch runs. With no change, the current state is republished
        /// without a notification instead.
        /// </summary>
        private void SaveAutoUpdateSettings()
        {
            if (autoUpdateEnabledInitialSetting != autoUpdateSettings.AutoUpdateEnabled)
            {
                autoUpdateManager.Launch();
            }
            else
            {
                globalEvents.Push(new AutoUpdateStatusMessage
                {
                    ShowNotification = false, State = autoUpdateManager.State
                });
            }

            autoUpdateSettings.Save();
        }

        /// <summary>
        /// The enabled state is written only when editing is allowed and the value differs. The two
        /// thresholds are considered only while the breaker is enabled. The criteria reload runs
        /// after SaveSettings and only if either threshold changed.
        /// </summary>
        private void SaveCircuitBreakerSettings()
        {
            if (CanChangeEnabledStateOfCircuitBreaker &&
                circuitBreakerSettingsAdapter.GetCircuitBreakerEnabledState() != IsCircuitBreakerEnabled)
            {
                circuitBreakerSettingsAdapter.SetCircuitBreakerEnabledState(IsCircuitBreakerEnabled);
                circuitBreakerStateManager.ChangeEnabledState(IsCircuitBreakerEnabled);
            }

            var reloadCircuitBreakerCriteria = false;
            if (IsCircuitBreakerEnabled)
            {
                if (CanChangeCircuitBreakerActivitiesNumber &&
                    circuitBreakerSettingsAdapter.GetCircuitBreakerActivitiesNumber() !=
                    CircuitBreakerActivitiesNumber)
                {
                    circuitBreakerSettingsAdapter.SetCircuitBreakerActivitiesNumber(
                        CircuitBreakerActivitiesNumber);
                    reloadCircuitBreakerCriteria = true;
                }

                if (CanChangeCircuitBreakerMinutesNumber &&
                    circuitBreakerSettingsAdapter.GetCircuitBreakerMinutesNumber() != CircuitBreakerMinutesNumber)
                {
                    circuitBreakerSettingsAdapter.SetCircuitBreakerMinutesNumber(CircuitBreakerMinutesNumber);
                    reloadCircuitBreakerCriteria = true;
                }
            }

            circuitBreakerSettingsAdapter.SaveSettings();

            if (reloadCircuitBreakerCriteria)
            {
                suspiciousActivitiesManager.ReloadCircuitBreakerCriteria();
            }
        }

        /// <summary>
        /// Once triggered, all three flags are false, so SaveCircuitBreakerSettings skips the
        /// enabled state and both thresholds.
        /// </summary>
        private void DisableCircuitBreakerSettings()
        {
            CanChangeEnabledStateOfCircuitBreaker = false;
            CanChangeCircuitBreakerActivitiesNumber = false;
            CanChangeCircuitBreakerMinutesNumber = false;
        }

        /// <summary>
        /// Returns true if the workspace warning is currently suppressed or the user has stored
        /// not-synced items. A storage failure is logged and returns false, which disables the
        /// button.
        /// </summary>
        private bool CanResetNotifications()
        {
            try
            {
                return !userSettingsAdapter.ShouldShowWorkspaceSyncWarning(currentUserId) ||
                       GetUserSuppressedLongPathItems().Any(longPathItem => longPathItem.UserId == currentUserId);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Deferred query over every not-synced item with this user id; it runs when Any or
        /// RemoveRange enumerates it.
        /// </summary>
        private IQueryable<NotSyncedItem> GetUserSuppressedLongPathItems()
        {
            return ndSyncStorage.NotSyncedItems.Where(longPathItem => longPathItem.UserId == currentUserId);
        }

        /// <summary>
        /// Runs on the command's background task and re-checks login. It turns the workspace
        /// warning back on, deletes the user's stored items, then confirms with a message box.
        /// </summary>
        private void ResetNotifications()
        {
            if (IsUserLoggedIn)
            {
                userSettingsAdapter.SetShowWorkspaceSyncWarning(currentUserId, shouldShowWorkspaceSyncWarning: true);
                DeleteSuppressedLongPathItems();

                dialogFactory.ShowMessageBox(
                    Resources.ReenableNotificationsConfirmationMessage,
                    Resources.NdSyncCaption,
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// RemoveRange only marks the items; SaveChanges commits the deletion.
        /// </summary>
        private void DeleteSuppressedLongPathItems()
        {
            ndSyncStorage.NotSyncedItems.RemoveRange(GetUserSuppressedLongPathItems());
            ndSyncStorage.SaveChanges();
        }

        /// <summary>
        /// The prompt control is usable only when neither setting is read-only and auto-update is
        /// on.
        /// </summary>
        private bool GetIsPromptForUpdatesControlEnabled() =>
            !autoUpdateSettings.IsReadOnlySettings(nameof(IAutoUpdateSettings.AutoUpdateEnabled)) &&
            !autoUpdateSettings.IsReadOnlySettings(nameof(IAutoUpdateSettings.PromptForAutomaticUpdates)) &&
            !AutoUpdateDisabled;

        /// <summary>
        /// Apart from the log entry, does nothing when the auto-update setting is read-only,
        /// auto-update is off, or a new version is already known. Otherwise the check runs on the
        /// thread pool while the loading flag is set. The result dialog is shown, then a status
        /// message with notification is pushed, and the title is refreshed.
        /// </summary>
        private async void CheckUpdate()
        {
            actionLogger.Log(ActionTextHelper.UserActionCheckUpdateMessage);
            if (IsAutoUpdateDisabledControlEnabled && !AutoUpdateDisabled && autoUpdateManager.State != AutoUpdateState.NewVersionAvailable)
            {
                IsAutoUpdateInfoLoading = true;
                var checkResult = await Task.Run(() => autoUpdateManager.HasNewVersion());
                dialogFactory.ShowDialog<AutoUpdateView>(new AutoUpdateViewModel(autoUpdateManager));
                if (checkResult)
                {
                    globalEvents.Push(new AutoUpdateStatusMessage
                    {
                        ShowNotification = true, State = AutoUpdateState.NewVersionAvailable
                    });
                }
                else
                {
                    globalEvents.Push(new AutoUpdateStatusMessage
                    {
                        ShowNotification = true, State = autoUpdateManager.State
                    });
                }

                IsAutoUpdateInfoLoading = false;
                RefreshUpdateState();
            }
        }

        /// <summary>
        /// Example: state Downloading gives the downloading title and a disabled button. When
        /// auto-update is off, only the title is set and the button state is left as it is. States
        /// not listed change neither field before the final line.
        /// </summary>
        private void RefreshUpdateState()
        {
            if (AutoUpdateDisabled)
            {
                CheckUpdateTitle = Resources.AutoUpdateCheckNewVersionTitle;
                return;
            }

            switch (autoUpdateManager.State)
            {
                case AutoUpdateState.Downloading:
                    CheckUpdateTitle = Resources.AutoUpdateDownloadingTitle;
                    CheckUpdateControlEnabled = false;
                    break;
                case AutoUpdateState.NewVersionAvailable:
                    CheckUpdateTitle = Resources.AutoUpdateNewVersionTitle;
                    CheckUpdateControlEnabled = true;
                    break;
                case AutoUpdateState.NoNewVersion:
                case AutoUpdateState.CheckingNewVersion:
                case AutoUpdateState.CheckError:
                    CheckUpdateTitle = Resources.AutoUpdateCheckNewVersionTitle;
                    CheckUpdateControlEnabled = true;
                    break;
            }
            // The button is enabled only if the state allows it and the auto-update setting is not
            // read-only.
            CheckUpdateControlEnabled = CheckUpdateControlEnabled && IsAutoUpdateDisabledControlEnabled;
        }

        /// <summary>
        /// Runs inside Observable.Start, so any exception from building or writing the file reaches
        /// HandleCsvWritingFailure.
        /// </summary>
        private void WriteToCsv()
        {
            actionLogger.Log(ActionTextHelper.UserActionWriteToCsvSettingsMessage);
            var fileContent = CreateCsvFile();
            var filePath = GetCsvFileFullPath();
            fileSystemOperationHelper.CreateFile(filePath, fileContent);
        }

        /// <summary>
        /// File-system and access errors are shown to the user, and anything else is logged. Both
        /// paths return an empty sequence that completes without a value, so no confirmation
        /// appears.
        /// </summary>
        private IObservable<System.Reactive.Unit> HandleCsvWritingFailure(Exception ex)
        {
            if (ex is IOException || ex is UnauthorizedAccessException)
            {
                dialogFactory.ShowMessageBox(Resources.ExportToCsvFileFailedMessage, Resources.NdSyncMessageBoxCaption, button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Information);
            }
            else
            {
                exceptionLogger.Log(ex, true);
            }

            return Observable.Empty<System.Reactive.Unit>();
        }

        private string CreateCsvFile()
        {
            // The user's unsynced items are ordered newest modification first and materialized
            // before the visitor turns them into CSV text.
            var localNotSyncedItemsVisitable = new LocalNotSyncedItemsVisitable(localNotSyncedItemsProvider.GetLocalNotSyncedItems(currentUserId).OrderByDescending(item => item.LastModifiedDateUtc).ToList());
            var csvWritingVisitor = new CSVWritingVisitor();
            return localNotSyncedItemsVisitable.Accept(csvWritingVisitor);
        }

        /// <summary>
        /// The confirmation's link handler opens the export folder; afterwards the settings dialog
        /// is closed if a close command exists.
        /// </summary>
        private void ShowCsvFileSavedConfirmation()
        {
            var messageBoxViewModel = new NdSyncMessageBoxViewModel(
                string.Format(Resources.UnsyncedItemsCsvFileSavedMessageFormat, UnSyncedLocalContentDocumentName),
                Resources.UnsyncedItems,
                MessageBoxButton.OK,
                MessageBoxImage.Information,
                exceptionLogger,
                actionLogger,
                linkCommandHandler: OpenDocumentsDownloadFolder);
            dialogFactory.ShowDialog<NdSyncMessageBox>(messageBoxViewModel);
            CloseDialogCommand?.Execute(null);
        }

        private void OpenDocumentsDownloadFolder()
        {
            // The path is recomputed rather than stored, so it follows the current Documents
            // folder.
            var filePath = GetCsvFileFullPath();
            processesHelper.OpenFolderWithSelectedFile(filePath);
        }

        private string GetCsvFileFullPath()
        {
            var myDocumentsDirPath = environmentHelper.GetMyDocumentsFolderPath();
            // The export always lands at the same file name directly under Documents.
            return Path.Combine(myDocumentsDirPath, UnSyncedLocalContentDocumentName);
        }

        public void Dispose()
        {
            // Only the storage is disposed here.
            ndSyncStorage.Dispose();
        }
    }
}

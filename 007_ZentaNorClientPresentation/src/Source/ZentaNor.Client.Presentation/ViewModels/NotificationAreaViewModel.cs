/*
 * Backs the notification area. It listens on the shared event stream for document, version,
 * open-state, echoing, online, logout, status and auto-update messages and turns them into
 * view-model state, mostly on the UI thread. Version entries live in a size-limited
 * DocumentVersionNotificationsList, which a date-grouped view model also reads. Per-envelope
 * document view models and per-version open-state view models are kept in private lists and shared
 * among entries. When an online message arrives while the area is hidden, stored statuses are read
 * on a background scheduler and replayed through the same handlers that live messages use:
 * documents first, then versions, then open files. Logout clears all three stores and hides the
 * area, so the next online message reloads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.Common.Models.Messages.NotificationArea;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using Microsoft.Practices.Unity;
using System.Windows;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NotificationAreaViewModel : ReactiveObject
    {
        private readonly IEventStream eventStream;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IDialogFactory dialogFactory;
        private readonly IUnityContainer container;
        private readonly ILoginProvider loginProvider;
        private readonly IFileCacheManager fileCacheManager;
        private readonly IUserAdapter userAdapter;
        private readonly INotifyAboutOngoingUploads notifyAboutOngoingUploads;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly ICheckoutListAdapter checkoutListAdapter;
        private readonly IProcessesHelper processesHelper;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        private readonly ObservableAsPropertyHelper<bool> showLogoutPropertyHelper;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly INotificationsSettingsAdapter notificationsSettingsAdapter;
        /// <summary>
        /// One shared view model per envelope id, found by linear search in
        /// GetOrAddDocumentViewModel. Every version entry of the same envelope points to the same
        /// instance, so a name message updates all of them at once.
        /// </summary>
        private readonly IList<DocumentNotificationViewModel> documents = new List<DocumentNotificationViewModel>();
        /// <summary>
        /// One open-state view model per envelope id and version pair. It is created on demand by
        /// an open or close message or by a new version entry, whichever comes first, and both then
        /// share it.
        /// </summary>
        private readonly IList<OpenStateNotificationViewModel> openStates = new List<OpenStateNotificationViewModel>();
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IDateTimeHelper dateTimeHelper;
        private readonly IScheduler asyncSchedulerInstance;
        private readonly IAddinActivationAdapter addinActivationAdapter;
        private readonly IConnectionMonitor connectionMonitor;
        private readonly IMessageProvider messageProvider;

        /// <summary>
        /// Holds the version entries shown in the area. It is capped at the count read from
        /// notification settings and is also wrapped by GroupedByDateNotificationsViewModel.
        /// </summary>
        private readonly DocumentVersionNotificationsList entries;
        private bool isContextMenuEnabled;
        private bool showLogin;
        private bool isNewVesionAvaliable;
        private bool isDocumentsAreaVisible;
        private bool isInternetConnected = true;
        //It's true by default, when User make first login, local db doesn't have saved Notification items and process of receiving
        //items by echo soap service can take some time.
        private bool isDocumentListLoading = true;
        /// <summary>
        /// Background load started by OnlineStateChanged. It is disposed before a new load starts
        /// and on logout, so a pending result is not applied to lists that were just cleared.
        /// </summary>
        private IDisposable documentsListSubscription;
        private bool isEmpty;
        private bool isAddinsDisabledNotificationVisible;
        /// <summary>
        /// Passed unchanged to the process helper by the help command.
        /// </summary>
        private const string GO_TO_HELP_LINK = "https://support.vendor.example/hc/en-us/articles/office-addin";
        private EntryNameViewModel activeNameEditorViewModel;
        /// <summary>
        /// Starts true and then follows the connection monitor, which sets it true only while the
        /// state is Connected.
        /// </summary>
        private bool isConnectedToZentaNor = true;

        public NotificationAreaViewModel(IEventStream eventStream, IExceptionLogger exceptionLogger,
            IEchoingServiceAdapter echoingServiceAdapter, IDialogFactory dialogFactory,
            IUnityContainer container, ILoginProvider loginProvider, IFileCacheManager fileCacheManager,
            IUserAdapter userAdapter, INotifyAboutOngoingUploads notifyAboutOngoingUploads,
            IDocumentStatusesAdapter documentStatusesAdapter, IDateTimeHelper dateTimeHelper,
            ICheckoutListAdapter checkoutListAdapter, IProcessesHelper processesHelper,
            IEchoingDataAdapter echoingDataAdapter, IHostSettingsProvider hostSettingsProvider,
            INotificationsSettingsAdapter notificationsSettingsAdapter, IAutoUpdateManager autoUpdateManager,
            IAuthenticationStorageAdapter authenticationStorageAdapter, IScheduler asyncSchedulerInstance,
            IAddinActivationAdapter addinActivationAdapter, IConnectionMonitor connectionMonitor,
            IMessageProvider messageProvider)
        {
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.eventStream = eventStream;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.container = container;
            this.loginProvider = loginProvider;
            this.fileCacheManager = fileCacheManager;
            this.userAdapter = userAdapter;
            this.notifyAboutOngoingUploads = notifyAboutOngoingUploads;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.checkoutListAdapter = checkoutListAdapter;
            this.processesHelper = processesHelper;
            this.echoingDataAdapter = echoingDataAdapter;
            this.hostSettingsProvider = hostSettingsProvider;
            this.notificationsSettingsAdapter = notificationsSettingsAdapter;
            this.autoUpdateManager = autoUpdateManager;
            this.dateTimeHelper = dateTimeHelper;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.addinActivationAdapter = addinActivationAdapter;
            this.connectionMonitor = connectionMonitor;
            this.messageProvider = messageProvider;

            // The list and its grouped view must exist before any subscription below, because the
            // handlers read or write entries. The cap can be changed later through
            // RefreshViewIfDisplayedDocumentsNumberChangedCommand.
            var displayedDocumentsCount = this.notificationsSettingsAdapter.GetNotificationDocumentsNumber();
            entries = new DocumentVersionNotificationsList(displayedDocumentsCount, exceptionLogger) {ChangeTrackingEnabled = true};
            GroupedByDateNotificationsViewModel = new GroupedByDateNotificationsViewModel(entries, exceptionLogger, dateTimeHelper);
            
            // Document name messages update the shared per-envelope view model on the UI thread,
            // creating it if none exists yet.
            eventStream.Of<DocumentInfoNotificationMessage>().SubscribeUISafe(ProcessDocumentMessage, exceptionLogger);

            // Check-in requests are keyed by envelope id and version number; see CheckInDocument
            // for the prompts involved.
            eventStream.Of<DocumentCheckInNotificationMessage>()
                .SubscribeSafe(message => CheckInDocument(message.EnvelopeId, message.VersionNumber),
                    exceptionLogger);

            // All five version message kinds share one handler. ProcessVersionMessage then routes
            // open and close messages to the open-state path and sends Uploaded or Uploading
            // progress to existing entries only; the remaining messages create entries on demand.
            Observable.Merge<VersionNotificationMessageBase>(
                    eventStream.Of<VersionInfoNotificationMessage>(),
                    eventStream.Of<VersionUploadProgressNotificationMessage>(),
                    eventStream.Of<VersionDownloadNotificationMessage>(),
                    eventStream.Of<VersionOpenedNotificationMessage>(),
                    eventStream.Of<VersionClosedNotificationMessage>()
                 ).SubscribeUISafe(message => ProcessVersionMessage(message), exceptionLogger);

            // Deletion is left to the list itself, matched by envelope id and version number.
            eventStream.Of<DeleteDocumentVersionMessage>()
                .SubscribeUISafe(message=> entries.Delete(message.EnvelopeId, message.VersionNumber), exceptionLogger);

            // Only Unauthorized shows the login item. The context menu is enabled for Authorized
            // or Unauthorized and disabled for any other state, and ShowLogout follows ShowLogin
            // through the helper below.
            eventStream.Of<EchoingStateMessage>()
                .SubscribeUISafe(echoingStateMessage =>
                    {
                        var state = echoingStateMessage.State;
                        ShowLogin = state == EchoingState.Unauthorized;
                        IsContextMenuEnabled = state == EchoingState.Authorized || state == EchoingState.Unauthorized;
                    }, exceptionLogger);

            eventStream.Of<OnlineStateChangedMessage>()
                .SubscribeUISafe(onlineStateMessage => OnlineStateChanged(onlineStateMessage), exceptionLogger);

            // The pending load is disposed first so its result cannot refill the lists cleared
            // next. Setting IsDocumentsAreaVisible to false lets the next online message start a
            // fresh load.
            eventStream.Of<LogoutMessage>()
                .SubscribeUISafe(_ =>
                {
                    documentsListSubscription?.Dispose();
                    IsDocumentsAreaVisible = false;
                    entries.Clear();
                    documents.Clear();
                    openStates.Clear();
                }, exceptionLogger);

            // Status messages only copy the backup file name onto a matching entry.
            eventStream.Of<DocumentStatusMessage>()
                .SubscribeUISafe(UpdateDocumentStatus, exceptionLogger);

            // The flag is true only when the update is downloaded and the manager allows the
            // notification. Any other update status resets it to false.
            eventStream.Of<AutoUpdateStatusMessage>()
                .Select(i => i.State == AutoUpdateState.IsDownloaded && this.autoUpdateManager.ShowNewVersionAvailableNotification)
                .SubscribeSafe(i => IsNewVesionAvaliable = i, exceptionLogger);

            // ShowLogout is the negation of ShowLogin, delivered on the main-thread scheduler. It
            // reads false until the first value arrives.
            showLogoutPropertyHelper = this
                .WhenAnyValue(vm => vm.ShowLogin)
                .Select(value => !value)
                .ToProperty(this, vm => vm.ShowLogout, false, RxApp.MainThreadScheduler);

            // WhenAnyValue watches the list's IsEmpty, and the Select reads entries.IsEmpty again,
            // so the value written to IsEmpty is the one current at delivery.
            this.WhenAnyValue(vm => vm.entries.IsEmpty)
                .Select(_ => entries.IsEmpty)
                .SubscribeUISafe(listIsEmpty => IsEmpty = listIsEmpty, exceptionLogger);
            
            // Each menu command takes no parameter. Its action runs when an execution completes,
            // and any exception goes to the logger.
            OpenSettingsCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => OpenSettings(), exceptionLogger);
            GoToHelpCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => GoToHelp(), exceptionLogger);
            ReportProblemCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ReportProblem(), exceptionLogger);
            AboutCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => About(), exceptionLogger);
            LoginCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => Login(), exceptionLogger);
            LogoutCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => Logout(), exceptionLogger);
            ViewEchoCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ViewEcho(), exceptionLogger);
            RefreshSessionCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => RefreshSession(), exceptionLogger);
            OpenZentaNorCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => OpenZentaNor(), exceptionLogger);
            RefreshViewIfDisplayedDocumentsNumberChangedCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => RefreshViewIfDisplayedDocumentsNumberChanged(), exceptionLogger);
            InstallNewVersionCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => InstallNewVersion(), exceptionLogger);
            // These two commands have no action of their own; they only drive the add-in check
            // below.
            ActivityCenterOpenedCommand = ReactiveCommand.Create();
            ActivityCenterLoadedCommand = ReactiveCommand.Create();
            // Each open or load first hides the add-in warning, then runs CheckCurrentAddinsState
            // on the background scheduler. Switch drops the result of an earlier check that is
            // still running, so only the latest check sets the visibility, on the UI thread.
            ActivityCenterOpenedCommand.Merge(ActivityCenterLoadedCommand)
                .Do(_ => IsAddinsDisabledNotificationVisible = false)
                .Select(_ => Observable.Start(() => addinActivationAdapter.CheckCurrentAddinsState(), asyncSchedulerInstance))
                .Switch()
                .SubscribeUISafe(areSomeAddinsDisabled => IsAddinsDisabledNotificationVisible = areSomeAddinsDisabled,
                    exceptionLogger);
            // The disabled add-ins window is opened by whichever handler takes this message from
            // the event stream.
            ShowDisabledAddinCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => eventStream.Push(new ShowDisabledAddinsWindowMessage()), exceptionLogger);

            // Any state other than Connected clears the flag.
            connectionMonitor.ConnectionStateChangedObservable.SubscribeSafe(connectionState =>
            {
                IsConnectedToZentaNor = connectionState == ConnectionToZentaNorState.Connected;
            },
            exceptionLogger);
        }

        /// <summary>
        /// Messages with a null or empty backup file name are ignored. Otherwise the handler finds
        /// the entry for the model's id and version in the full collection and sets its backup file
        /// name, which raises the change the collection needs to refresh the item. Exceptions from
        /// the assignment are logged, not rethrown.
        /// </summary>
        private void UpdateDocumentStatus(DocumentStatusMessage documentStateMessage)
        {
            // ignore event with empty Backup File Name
            if (string.IsNullOrEmpty(documentStateMessage.Model.BackupFileName))
                return;

            var documentVersionViewModel = entries.OriginalCollection.FirstOrDefault(
                    e => e.EnvelopeId == documentStateMessage.Model.Id &&
                         e.VersionNumber == documentStateMessage.Model.Version);
            
            try
            {
                documentVersionViewModel.BackupFileName = documentStateMessage.Model.BackupFileName;    // change property to update ObservableCollection
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
            }
        }

        /// <summary>
        /// Date-grouped view over the same entries list, set once in the constructor.
        /// </summary>
        public GroupedByDateNotificationsViewModel GroupedByDateNotificationsViewModel { get; private set; }

        public IReactiveCommand<object> OpenSettingsCommand { get; set; }

        public IReactiveCommand<object> GoToHelpCommand { get; set; }

        public IReactiveCommand<object> ReportProblemCommand { get; set; }

        public IReactiveCommand<object> AboutCommand { get; set; }

        public IReactiveCommand<object> LoginCommand { get; set; }

        public IReactiveCommand<object> ViewEchoCommand { get; set; }

        public IReactiveCommand<object> ExitCommand { get; set; }

        public bool IsContextMenuEnabled
        {
            get { return isContextMenuEnabled; }
            set { this.RaiseAndSetIfChanged(ref isContextMenuEnabled, value); }
        }

        public IReactiveCommand<object> LogoutCommand { get; set; }

        public bool ShowLogin
        {
            get { return showLogin; }
            set { this.RaiseAndSetIfChanged(ref showLogin, value); }
        }

        public bool ShowLogout => showLogoutPropertyHelper.Value;

        /// <summary>
        /// Set both by the list's IsEmpty subscription and directly after a stored-status load
        /// finishes.
        /// </summary>
        public bool IsEmpty
        {
            get { return isEmpty; }
            private set { this.RaiseAndSetIfChanged(ref isEmpty, value); }
        }
        
        public bool IsNewVesionAvaliable
        {
            get { return isNewVesionAvaliable; }
            private set { this.RaiseAndSetIfChanged(ref isNewVesionAvaliable, value); }
        }

        /// <summary>
        /// Hidden until an online message arrives while the area is hidden. The first such message
        /// starts the stored-status load; later online messages do nothing until logout hides the
        /// area again.
        /// </summary>
        public bool IsDocumentsAreaVisible
        {
            get { return isDocumentsAreaVisible; }
            set { this.RaiseAndSetIfChanged(ref isDocumentsAreaVisible, value); }
        }
        public bool IsInternetConnected
        {
            get { return isInternetConnected; }
            set { this.RaiseAndSetIfChanged(ref isInternetConnected, value); }
        }

        /// <summary>
        /// Cleared only when the background load delivers its result on the UI thread.
        /// </summary>
        public bool IsDocumentListLoading
        {
            get { return isDocumentListLoading; }
            set { this.RaiseAndSetIfChanged(ref isDocumentListLoading, value); }
        }

        public bool IsAddinsDisabledNotificationVisible
        {
            get { return isAddinsDisabledNotificationVisible; }
            set { this.RaiseAndSetIfChanged(ref isAddinsDisabledNotificationVisible, value); }
        }

        /// <summary>
        /// The entry name editor currently in edit mode, or null. Each editor created in
        /// CreateEntryNameViewModel sets it.
        /// </summary>
        public EntryNameViewModel ActiveNameEditorViewModel
        {
            get => activeNameEditorViewModel;
            set { this.RaiseAndSetIfChanged(ref activeNameEditorViewModel, value); }
        }

        public bool IsConnectedToZentaNor
        {
            get { return isConnectedToZentaNor; }
            set { this.RaiseAndSetIfChanged(ref isConnectedToZentaNor, value); }
        }

        public IReactiveCommand<object> OpenZentaNorCommand { get; set; }

        public IReactiveCommand<object> RefreshViewIfDisplayedDocumentsNumberChangedCommand { get; set; }

        public IReactiveCommand<object> InstallNewVersionCommand { get; private set; }

        public ReactiveCommand<object> RefreshSessionCommand { get; private set; }

        public IReactiveCommand<object> ShowDisabledAddinCommand { get; set; }
        public IReactiveCommand<object> ActivityCenterOpenedCommand { get; set; }
        public IReactiveCommand<object> ActivityCenterLoadedCommand { get; set; }

        /// <summary>
        /// Asks Yes or No with no default result, and only Yes starts the download and install.
        /// </summary>
        private void InstallNewVersion()
        {
            var result = dialogFactory.ShowMessageBox(Resources.InstallNewVersionConfirmation,
                Resources.ConfirmationDialogCaption, MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.None, false);

            if (result == MessageBoxResult.Yes)
            {
                autoUpdateManager.StartDownloadAndInstall();
            }
        }

        /// <summary>
        /// Acts only on an online message while the area is hidden; offline and repeated online
        /// messages are ignored. The three reads run on the background scheduler, and their results
        /// are applied on the UI thread, after which IsEmpty and the loading flag are updated.
        /// </summary>
        private void OnlineStateChanged(OnlineStateChangedMessage onlineStateMessage)
        {
            if (onlineStateMessage.IsOnline && IsDocumentsAreaVisible == false)
            {
                // Drops any earlier pending load before the subscription is replaced.
                documentsListSubscription?.Dispose();

                IsDocumentsAreaVisible = true;
                IsDocumentListLoading = true;
                documentsListSubscription = Observable.Start(() =>
                {
                    var documentsStatuses = documentStatusesAdapter.GetProcessedDocumentsStatuses();
                    var documentsVersinsStatuses = documentStatusesAdapter.GetProcessedVersionsStatuses();

                    var checkedOutDocumentsInfo = checkoutListAdapter.GetAllOpened();
                    return Tuple.Create(documentsStatuses, 
                        documentsVersinsStatuses, 
                        checkedOutDocumentsInfo);
                }, asyncSchedulerInstance)
                .SubscribeUISafe(databaseStatusesInfo =>
                {
                    // Stored data is replayed through the live message handlers, so the result
                    // matches what the same messages would have produced.
                    LoadDocumentsStatuses(databaseStatusesInfo.Item1,
                        databaseStatusesInfo.Item2,
                        databaseStatusesInfo.Item3);
                    IsEmpty = entries.IsEmpty;
                    IsDocumentListLoading = false;
                }, exceptionLogger);
            }
        }

        /// <summary>
        /// Only resets the stored access token expiration times.
        /// </summary>
        private void RefreshSession()
        {
            authenticationStorageAdapter.ResetAccessTokensExpirationTime();
        }

        private void RefreshViewIfDisplayedDocumentsNumberChanged()
        {
            // Rereads the displayed document count from settings and lets the list apply the new
            // cap and reorder its elements.
            var displayedDocumentsCount = notificationsSettingsAdapter.GetNotificationDocumentsNumber();
            entries.SetMaxItemsNumberAndReorderElements(displayedDocumentsCount);
        }

        private void LoadDocumentsStatuses(IEnumerable<DocumentStatusInfo> documentsStatuses,
            IEnumerable<DocumentVersionStatusInfo> documentsVersinsStatuses,
            IEnumerable<CheckedOutDocInfo> checkedOutDocumentsInfo)
        {
            // Documents go first, so the version entries created next find their shared document
            // view model already named.
            foreach (var documentStatus in documentsStatuses)
            {
                var message = new DocumentInfoNotificationMessage
                {
                    EnvelopeId = documentStatus.EnvelopeId,
                    Identifier = documentStatus.Identifier,
                    Name = documentStatus.Name
                };
                ProcessDocumentMessage(message);
            }

            // Each version info message creates its entry before any upload status is replayed,
            // because Uploaded or Uploading progress only updates entries that already exist.
            foreach (var version in documentsVersinsStatuses)
            {
                var message = new VersionInfoNotificationMessage
                {
                    EnvelopeId = version.EnvelopeId,
                    Extension = version.Extension,
                    LocalTicks = version.LocalTicks,
                    VersionNumber = version.VersionNumber
                };
                ProcessVersionMessage(message);

                // Upload progress is replayed only when SaveStatus is not None, and with
                // shouldPushUploadingNotification set to false.
                if (version.SaveStatus != SaveStatus.None)
                {
                    ProcessVersionMessage(new VersionUploadProgressNotificationMessage(version.EnvelopeId,
                        version.VersionNumber, version.SaveStatus, version.LocalTicks, version.LastUploadDate, version.BackupFileName), false);
                }
            }

            // Only files that are not closed get an open-state message. Their UTC open ticks are
            // converted to local ticks so they match the LocalTicks of the other messages.
            foreach (var checkedOut in checkedOutDocumentsInfo.Where(c => !c.IsClosed))
            {
                var message = new VersionOpenedNotificationMessage
                {
                    EnvelopeId = checkedOut.DocumentId,
                    VersionNumber = checkedOut.Version,
                    LocalTicks = dateTimeHelper.ConvertUTCToLocalTicks(checkedOut.OpenedUtcTicks),
                    IsReadOnly = checkedOut.IsReadOnly
                };
                ProcessOpenStateMessage(message);
            }
        }

        /// <summary>
        /// Updates the shared open-state view model, creating it if needed, then forwards the
        /// message with true to the matching entry if one exists. Because GetOrAddVersionViewModel
        /// reuses the same open-state view model, an entry created after the open message still
        /// sees the state.
        /// </summary>
        private void ProcessOpenStateMessage(VersionNotificationMessageBase message)
        {
            GetOrAddOpenStateViewModel(message.EnvelopeId, message.VersionNumber).ProcessMessage(message);
            entries.OriginalCollection.FirstOrDefault(e => e.EnvelopeId == message.EnvelopeId && e.VersionNumber == message.VersionNumber)?.ProcessMessage(message, true);
        }

        private void ProcessDocumentMessage(DocumentNotificationMessageBase message)
        {
            GetOrAddDocumentViewModel(message.EnvelopeId).ProcessMessage(message);
        }

        /// <summary>
        /// Opened or closed messages go to the open-state path. Upload progress with SaveStatus
        /// Uploaded or Uploading updates an existing entry only. Every other message, including
        /// upload progress with any other status, finds or creates the entry and passes
        /// shouldPushUploadingNotification through.
        /// </summary>
        private void ProcessVersionMessage(VersionNotificationMessageBase message,
            bool shouldPushUploadingNotification = true)
        {
            if (message is VersionOpenedNotificationMessage || message is VersionClosedNotificationMessage)
            {
                ProcessOpenStateMessage(message);
                return;
            }

            // The nested if has no else branch, so upload progress with another status falls
            // through to the create-or-update call below.
            if (message is VersionUploadProgressNotificationMessage)
                if ((message as VersionUploadProgressNotificationMessage).SaveStatus == SaveStatus.Uploaded ||
                (message as VersionUploadProgressNotificationMessage).SaveStatus == SaveStatus.Uploading)
            {
                ProcessUploadProgressMessage(message, shouldPushUploadingNotification);
                return;
            }

            GetOrAddVersionViewModel(message.EnvelopeId, message.VersionNumber)
                .ProcessMessage(message, shouldPushUploadingNotification);
        }

        /// <summary>
        /// No entry is created here; if none matches the envelope id and version, the message is
        /// dropped.
        /// </summary>
        private void ProcessUploadProgressMessage(VersionNotificationMessageBase message, bool shouldPushUploadingNotification)
        {
            entries.OriginalCollection.FirstOrDefault(e => e.EnvelopeId == message.EnvelopeId && e.VersionNumber == message.VersionNumber)?.ProcessMessage(message, shouldPushUploadingNotification);
        }

        /// <summary>
        /// Linear search by envelope id and version. A miss creates and stores a new view model, so
        /// one exists per pair until logout clears the list.
        /// </summary>
        private OpenStateNotificationViewModel GetOrAddOpenStateViewModel(string envelopeId, int versionNumber)
        {
            var existingEntry =
                openStates.FirstOrDefault(o => o.EnvelopeId == envelopeId && o.VersionNumber == versionNumber);
            if (existingEntry == null)
            {
                existingEntry = new OpenStateNotificationViewModel(envelopeId, versionNumber);
                openStates.Add(existingEntry);
            }

            return existingEntry;
        }

        /// <summary>
        /// Linear search by envelope id. A miss creates and stores a new view model, which later
        /// entries for the same envelope reuse.
        /// </summary>
        private DocumentNotificationViewModel GetOrAddDocumentViewModel(string envelopeId)
        {
            var existingEntry = documents.FirstOrDefault(d => d.EnvelopeId == envelopeId);
            if (existingEntry == null)
            {
                existingEntry = new DocumentNotificationViewModel(envelopeId);
                documents.Add(existingEntry);
            }

            return existingEntry;
        }

        /// <summary>
        /// Resolves a name editor from the container and wires its three subscriptions before
        /// Initialize is called with the envelope id.
        /// </summary>
        private EntryNameViewModel CreateEntryNameViewModel(string envelopeId)
        {
            var viewModel = container.Resolve<EntryNameViewModel>();

            // WhenAny emits the sender with each IsInEditMode value. True makes this editor the
            // active one; false sets the active editor to null, whichever editor was active
            // before.
            viewModel
               .WhenAny(viewModel1 => viewModel1.IsInEditMode, viewModel1 => viewModel1)
               .SubscribeUISafe(change => ActiveNameEditorViewModel = change.Value ? change.Sender : null,
                exceptionLogger);

            // When renaming finishes, every entry of the envelope gets the original name through
            // UpdateOriginalName and leaves the renaming state.
            viewModel
                .RenamingFinishedCommand
                .SubscribeUISafe(vm => ActualizeDocumentVersionNames(vm.EnvelopeId, false, vm.OriginalName, true), exceptionLogger);

            // When renaming starts, every entry of the envelope shows the name being edited and is
            // marked as renaming, so sibling versions stay in step.
            viewModel
                .RenamingStartedCommand
                .SubscribeUISafe(vm => ActualizeDocumentVersionNames(vm.EnvelopeId, true, vm.Name, false), exceptionLogger);

            viewModel.Initialize(envelopeId);
            return viewModel;
        }

        /// <summary>
        /// Applies a name to the name editor of each entry with the given envelope id. With
        /// updateOriginalName true the name goes to UpdateOriginalName, otherwise to Name. For
        /// example, with versions 1 and 2 of one envelope in the list, both editors are updated.
        /// </summary>
        private void ActualizeDocumentVersionNames(string envelopeId, bool isRenamingInProgress, string documentName, bool updateOriginalName)
        {
            // ToList takes a snapshot before the loop changes the editors.
            var allEnvelopeViewModels = entries
                .Where(i => i.EnvelopeId == envelopeId)
                .Select(i => i.DocumentNameViewModel).ToList();
            foreach (var viewModel in allEnvelopeViewModels)
            {
                viewModel.IsRenamingInProgress = isRenamingInProgress;
                if (updateOriginalName)
                {
                    viewModel.UpdateOriginalName(documentName);
                }
                else
                {
                    viewModel.Name = documentName;
                }
            }
        }

        /// <summary>
        /// Returns the existing entry for the envelope id and version from the full collection, or
        /// builds one. A new entry is resolved from the container and initialized, then given the
        /// shared open-state view model, a new name editor and the shared document view model
        /// before it is added to the list.
        /// </summary>
        private DocumentVersionNotificationViewModel GetOrAddVersionViewModel(string envelopeId,
            int versionNumber)
        {
            var existingEntry = entries.OriginalCollection.FirstOrDefault(e => e.EnvelopeId == envelopeId && e.VersionNumber == versionNumber);
            if (existingEntry == null)
            {
                existingEntry =
                    container.Resolve<DocumentVersionNotificationViewModel>();
                existingEntry.Initialize(envelopeId, versionNumber);

                existingEntry.OpenState = GetOrAddOpenStateViewModel(envelopeId, versionNumber);
                existingEntry.DocumentNameViewModel = CreateEntryNameViewModel(envelopeId);
                existingEntry.Document = GetOrAddDocumentViewModel(envelopeId);

                entries.Add(existingEntry);
            }

            return existingEntry;
        }

        /// <summary>
        /// Stops silently when no entry matches, and shows an error box when no stored record is
        /// found for the current user. Only a file that is not locked is passed to
        /// ProcessDocumentClosure.
        /// </summary>
        private void CheckInDocument(string envelopeId, int versionNumber)
        {
            var documentVersion = entries.FirstOrDefault(e => e.EnvelopeId == envelopeId &&
                                                              e.VersionNumber == versionNumber);
            if (documentVersion == null)
            {
                return;
            }

            var document = echoingDataAdapter.ReadByIdAndVersion(userAdapter.GetCurrentUserId().Result,
                    documentVersion.EnvelopeId,
                    documentVersion.VersionNumber)
                .FirstOrDefault();
            if (document == null)
            {
                dialogFactory.ShowMessageBox(string.Format(Resources.NotificationAreaCheckInFileNotFoundMessage,
                    documentVersion.Document.Name,
                    documentVersion.Extension,
                    documentVersion.VersionNumber), Resources.ZentaNorMessageBoxCaption, MessageBoxButton.OK,
                    MessageBoxImage.Hand, MessageBoxResult.None, true);
                return;
            }

            // Each OK repeats the lock check, so the prompt repeats until the file is free or the
            // user picks anything else. Cancel is the default result.
            while (ExceptionHelper.IsFileLocked(document.LocalFileName))
            {
                var result = dialogFactory.ShowMessageBox(
                    string.Format(Resources.NotificationAreaCheckInDocumentIsLockedMessage,
                        documentVersion.Document.Name,
                        documentVersion.Extension,
                        documentVersion.VersionNumber),
                    Resources.ZentaNorMessageBoxCaption, MessageBoxButton.OKCancel, MessageBoxImage.Question,
                    MessageBoxResult.Cancel, true);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
            }

            echoingServiceAdapter.ProcessDocumentClosure(document.LocalFileName);
        }

        private void OpenSettings()
        {
            // The settings view model comes from the container and is handed to the settings
            // dialog.
            var viewModel = container.Resolve<SettingsViewModel>();
            dialogFactory.ShowDialog<SettingsWindow>(viewModel);
        }

        private void GoToHelp()
        {
            processesHelper.StartProcess(GO_TO_HELP_LINK);
        }

        private void ReportProblem()
        {
            var viewModel = container.Resolve<ReportProblemViewModel>();
            dialogFactory.ShowDialog<ReportProblemWindow>(viewModel);
        }

        private void About()
        {
            dialogFactory.ShowDialog<AboutWindow>();
        }

        private void Login()
        {
            loginProvider.ShowLogin();
        }

        private void ViewEcho()
        {
            // Opens the current cache folder when one is set. Otherwise it opens the root folder,
            // or the root's only subfolder when there is exactly one. A root with one subfolder
            // opens that subfolder, while zero or two subfolders open the root itself.
            var cacheFolder = fileCacheManager.CurrentCacheFolderPath;
            if (!string.IsNullOrEmpty(cacheFolder))
            {
                processesHelper.StartProcess(cacheFolder);
            }
            else
            {
                var parent = FileSystemPathsProvider.GetRootFolder();
                var subfolders = System.IO.Directory.GetDirectories(parent);
                processesHelper.StartProcess(subfolders.Length == 1 ? subfolders.Single() : parent);
            }
        }

        private void Logout()
        {
            // Two confirmations must pass: the logout prompt, whose default is No, and the
            // ongoing-uploads check. Only then is LogoutMessage pushed, which this class's own
            // subscription handles by clearing the lists.
            if (!messageProvider.ShowConfirmation(Resources.LogoutConfirmation, Resources.ProductNameTitle,
                MessageBoxResult.No))
            {
                return;
            }

            if (notifyAboutOngoingUploads.ConfirmStopUploadingDocuments(true))
            {
                eventStream.Push(new LogoutMessage());
            }
        }

        private void OpenZentaNor()
        {
            // Builds an https address from the configured host name alone, with no path, port or
            // query, and starts it through the process helper.
            var hostSettings = hostSettingsProvider.GetCurrentSettings();

            var builder = new UriBuilder()
            {
                Host = hostSettings.Name,
                Scheme = Uri.UriSchemeHttps
            };

            var url = builder.Uri.ToString();
            processesHelper.StartProcess(url);
        }
    }
}

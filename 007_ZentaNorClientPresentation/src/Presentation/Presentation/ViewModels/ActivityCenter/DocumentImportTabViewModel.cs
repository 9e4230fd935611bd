/*
 * Drives a document import tab in which users gather files into a tree, pick a destination
 * container and upload them as import sessions through the import session manager. Files arrive
 * from the folder or file dialogs, from drag and drop, or from InitializeDocumentImportSession
 * messages. In AllImportAttributesInOneSession mode there is a single active session, restored on
 * service start and moved through ViewState from file selection to upload and then to the result
 * screens. In FailoverAllImportAttributesInOneSession mode, saved sessions are queued and run one
 * after another by StartSessionQueueProcessing and MoveToNextImportSession, which upload-finished
 * messages drive. Background work shares currentSessionId, a lazily created cancellation source
 * and two single-permit semaphores: one guards session restoring and the other guards queue
 * transitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport;
using ZentaNor.Client.Presentation.ViewModels.DocumentImport;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V1;
using ReactiveUI;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;
using NomencaoreResources = ZentaNor.Client.Common.Properties.Resources;
using System.Windows.Forms;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V1;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// Acts as an activity-center tab, supplying tab name, tooltip, visibility and exit
    /// confirmation text, and answers CheckForOngoingUploads for the current mode.
    /// </summary>
    public class DocumentImportTabViewModel : ViewModelReactiveObject, INotificationAreaTabViewModel, 
        IDocumentImportOngoingUploads
    {
        private readonly ViewModelFactory viewModelFactory;
        private readonly IDialogFactory dialogFactory;
        private readonly IInjectionContainer injectionContainer;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Every session lookup, save, queue, activation, cancellation, report and deletion goes
        /// through this manager, keyed by the user id from fileExplorerAdapter.
        /// </summary>
        private readonly IImportSessionManager importSessionManager;
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IDocumentImportSettings documentImportSettings;
        /// <summary>
        /// Used both to receive import service lifecycle, status and upload-finished messages and
        /// to push the finished notification.
        /// </summary>
        private readonly IEventStream eventStream;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IProcessesHelper processesHelper;
        private readonly IUserSettingsAdapter userSettingsAdapter;

        /// <summary>
        /// When false, ScheduleImportSession does not enqueue the session at once but waits until
        /// this becomes true.
        /// </summary>
        private bool isOnlineMode;
        private string activityCenterTabName;
        private string tabButtonTooltip;
        private DocumentImportViewState viewState;
        /// <summary>
        /// Sum of FilesCount over the session's root items, recomputed whenever a session is saved
        /// or restored.
        /// </summary>
        private int filesToUploadCount;
        private StorageItemInfo selectedDestinationInfo;
        private BitmapImage destinationIcon;
        private string destinationName;
        private bool isLoading;
        /// <summary>
        /// Busy flag set around session operations; it is one of the inputs OR-ed into IsLoading.
        /// </summary>
        private bool isSessionUpdating;
        /// <summary>
        /// Id of the saved session being edited but not yet queued, or null. OnUpload and
        /// OnAddNewSessionToQueue read .Value, so they need a saved session first.
        /// </summary>
        private Guid? currentSessionId;

        /// <summary>
        /// Created lazily by GetCancellationToken and cancelled and dropped by TriggerCancellation,
        /// so tokens handed out earlier are cancelled while later calls get a fresh source.
        /// </summary>
        private CancellationTokenSource cancellationSource;

        private readonly object cancellationSourceLock = new object();
        /// <summary>
        /// Holds the background save started in OnSelectDestination, so ClearSessionInDatabase can
        /// wait for the session id to exist before deleting; the handler resets it to null.
        /// </summary>
        private Task saveSessionTask;
        /// <summary>
        /// Only one upload-finished subscription should be live; SwitchToUploadingViewState and
        /// StartSessionQueueProcessing release it before creating a new one.
        /// </summary>
        private IDisposable sessionUploadFinishedSubscription;
        /// <summary>
        /// One-shot subscription that enqueues the session once the tab goes online; it is released
        /// on cancel, on service stop and before a new one is created.
        /// </summary>
        private IDisposable postponedUploadStartingSubscription;
        /// <summary>
        /// Lives only while the header shows the initializing text; the first status message
        /// disposes it through HideInitializingMessage.
        /// </summary>
        private IDisposable uploadStartedSubscription;
        private bool showProgressInHeader;
        private IList<DocumentImportProfileAttribute> profileAttributes;
        private bool areProfileAttributesVisible;
        private string profileAttributesWarning;
        /// <summary>
        /// Single permit, so LoadActiveSession, OnImportServiceResumed and LoadSessionsQueue never
        /// restore sessions at the same time.
        /// </summary>
        private readonly SemaphoreSlim restoreSessionSemaphore;
        private DocumentImportMode documentImportMode;
        private bool isDocumentImportModeSwitchingEnabled;
        /// <summary>
        /// True while a queued session is scheduled. StartSessionQueueProcessing returns early when
        /// it is set; pause, stop and an empty remainder of the queue clear it.
        /// </summary>
        private bool isSessionQueueBeingProcessed;
        /// <summary>
        /// Single permit guarding queue transitions and isSessionQueueBeingProcessed, shared by
        /// StartSessionQueueProcessing, the upload-finished handler, CancelQueuedSession and
        /// OnImportServicePaused.
        /// </summary>
        private readonly SemaphoreSlim sessionQueueSemaphore;
        /// <summary>
        /// Container types handed to the destination dialog so they cannot be chosen as the import
        /// destination.
        /// </summary>
        private readonly List<StorageItemType> destinationForbiddenContainerTypes =
            new List<StorageItemType>
            {
                StorageItemType.Container,
                StorageItemType.AttributesContainer,
                StorageItemType.SearchResults
            };
        /// <summary>
        /// Set while OnCancelUpload runs; it feeds IsLoading so the view stays busy until
        /// cancellation settles.
        /// </summary>
        private bool isSessionCanceling;

        public DocumentImportTabViewModel(ViewModelFactory viewModelFactory,
            IDialogFactory dialogFactory, IInjectionContainer injectionContainer, IExceptionLogger exceptionLogger,
            IImportSessionManager importSessionManager, INdFileExplorerAdapter fileExplorerAdapter,
            ITaskFactoryHelper taskFactoryHelper, IDocumentImportSettings documentImportSettings, 
            IEventStream eventStream, IEchoingServiceAdapter echoingServiceAdapter,
            IProcessesHelper processesHelper, IUserSettingsAdapter userSettingsAdapter)
        {
            // Both semaphores are disposed together with the view model.
            restoreSessionSemaphore = new SemaphoreSlim(1, 1).DisposeWith(this);
            sessionQueueSemaphore = new SemaphoreSlim(1, 1).DisposeWith(this);

            ConfirmationText = Resources.DocumentImportExitConfirmation;
            this.viewModelFactory = viewModelFactory;
            this.dialogFactory = dialogFactory;
            this.injectionContainer = injectionContainer;
            this.exceptionLogger = exceptionLogger;
            this.importSessionManager = importSessionManager;
            this.fileExplorerAdapter = fileExplorerAdapter;
            this.taskFactoryHelper = taskFactoryHelper;
            this.documentImportSettings = documentImportSettings;
            this.eventStream = eventStream;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.processesHelper = processesHelper;
            this.userSettingsAdapter = userSettingsAdapter;

            // The child screens are created once and disposed with this view model; the commands
            // of the queued sessions, details and tree screens are wired further down.
            TreeViewModel = viewModelFactory.CreateDocumentImportTreeViewModel().DisposeWith(this);
            FinalScreenViewModel = viewModelFactory.CreateDocumentImportFinalScreenViewModel().DisposeWith(this);
            DetailsScreenViewModel = viewModelFactory.CreateDocumentImportDetailsScreenViewModel().DisposeWith(this);
            DocumentImportQueuedSessionsScreenViewModel =  viewModelFactory.CreateDocumentImportQueuedSessionsScreenViewModel().DisposeWith(this);
            DocumentImportSessionOperationConfirmationPopupViewModel = viewModelFactory.CreateDocumentImportSessionOperationConfirmationPopupViewModel().DisposeWith(this);

            TabButtonTooltip = Resources.Upload;
            ActivityCenterTabName = Resources.Upload;

            // The saved mode is loaded before the commands exist. The DocumentImportMode
            // subscription below also fires for this initial value, because WhenAnyValue emits the
            // current value, so the mode is saved again and the UI is switched a second time.
            DocumentImportMode = userSettingsAdapter.GetSelectedDocumentImportMode();
            SwitchDocumentImportModeUI();

            ShowBrowseFolderDialogCommand = ReactiveCommand.Create();
            ShowBrowseFolderDialogCommand.SubscribeSafe(OnShowBrowseFolderDialog, exceptionLogger).DisposeWith(this);

            ShowBrowseDialogCommand = ReactiveCommand.Create();
            ShowBrowseDialogCommand.SubscribeSafe(OnShowBrowseDialog, exceptionLogger).DisposeWith(this);

            DropCommand = ReactiveCommand.Create();
            DropCommand.SubscribeSafe(OnDrop, exceptionLogger).DisposeWith(this);

            BackToItemsSelectionCommand = ReactiveCommand.Create();
            BackToItemsSelectionCommand.SubscribeSafe(OnBackToItemsSelectionCommand, exceptionLogger).DisposeWith(this);

            CancelCommand = ReactiveCommand.Create();
            CancelCommand.SubscribeSafe(OnCancel, exceptionLogger).DisposeWith(this);

            SelectDestinationCommand = ReactiveCommand.Create();
            SelectDestinationCommand.SubscribeSafe(OnSelectDestination, exceptionLogger).DisposeWith(this);

            UploadCommand = ReactiveCommand.Create();
            // UploadCommand is routed by mode. Single-session mode starts uploading the current
            // session directly, failover mode adds it to the queue, and any other mode does
            // nothing.
            UploadCommand.Where(_ => DocumentImportMode == DocumentImportMode.AllImportAttributesInOneSession).SubscribeSafe(_ => OnUpload(), exceptionLogger).DisposeWith(this);
            UploadCommand.Where(_ => DocumentImportMode == DocumentImportMode.FailoverAllImportAttributesInOneSession).SubscribeSafe(_ => OnAddNewSessionToQueue(), exceptionLogger).DisposeWith(this);

            ShowCancelUploadConfirmationCommand = ReactiveCommand.Create();
            // The popup gets Guid.Empty as its session id and no reject action; the confirm action
            // ignores the id and cancels whatever upload is active for the user.
            ShowCancelUploadConfirmationCommand.SubscribeSafe(_ => ShowCancelSessionConfirmation(Guid.Empty,
                sessionId => OnCancelUpload(), null), exceptionLogger).DisposeWith(this);

            FinishImportSessionCommand = ReactiveCommand.Create();
            FinishImportSessionCommand.SubscribeSafe(OnFinishImportSession, exceptionLogger).DisposeWith(this);

            ViewResultDetailsCommand = ReactiveCommand.Create();
            ViewResultDetailsCommand.SubscribeSafe(OnViewResultDetails, exceptionLogger).DisposeWith(this);

            ViewImportSessionLogsCommand = ReactiveCommand.Create();
            ViewImportSessionLogsCommand.SubscribeSafe(OnViewImportSessionLogs, exceptionLogger).DisposeWith(this);

            NavigateToImportSessionLogsCommand = ReactiveCommand.Create();
            NavigateToImportSessionLogsCommand.SubscribeSafe(OnNavigateToImportSessionLogs, exceptionLogger)
                .DisposeWith(this);

            BackToInitialScreenCommand = ReactiveCommand.Create();
            // Going back to the initial screen resets ViewState for the current mode and passes
            // the mode to the tree again.
            BackToInitialScreenCommand.SubscribeSafe(_ => SwitchDocumentImportModeUI(), exceptionLogger).DisposeWith(this);

            BackToSessionsQueueCommand = ReactiveCommand.Create();
            BackToSessionsQueueCommand.SubscribeSafe(_ => ViewState = DocumentImportViewState.QueuedSessionsReport, exceptionLogger).DisposeWith(this);
            
            // Commands raised by the queued sessions screen are handled here, because creating,
            // viewing and deleting sessions changes this tab's state and the queue processing.
            DocumentImportQueuedSessionsScreenViewModel.CreateNewSessionCommand.SubscribeSafe(OnCreateNewSession, exceptionLogger).DisposeWith(this);
            DocumentImportQueuedSessionsScreenViewModel.ViewSessionResultCommand.SubscribeSafe(OnViewSessionResult, exceptionLogger).DisposeWith(this);
            DocumentImportQueuedSessionsScreenViewModel.DeleteOrCancelSessionCommand.SubscribeSafe(OnDeleteOrCancelSession, exceptionLogger).DisposeWith(this);

            DetailsScreenViewModel.CloseCommand.SubscribeSafe(OnCloseDetails, exceptionLogger).DisposeWith(this);

            // Each time the tree finishes loading, the view switches between NoFilesSelected and
            // FilesSelected depending on whether items remain; removing the last item shows
            // NoFilesSelected. Other states are left alone, so a tree load during upload or on the
            // result screens does not change the view.
            TreeViewModel.WhenAnyValue(viewModel => viewModel.IsLoading)
                .Where(isLoading => !isLoading)
                .SubscribeUISafe(
                    _ =>
                    {
                        if (ViewState == DocumentImportViewState.NoFilesSelected
                            || ViewState == DocumentImportViewState.FilesSelected)
                        {
                            ViewState = TreeViewModel.Items.Any()
                                ? DocumentImportViewState.FilesSelected
                                : DocumentImportViewState.NoFilesSelected;
                        }
                    }, exceptionLogger).DisposeWith(this);

            // Derives the icon and name shown for the destination; clearing the destination to
            // null clears both.
            this.WhenAnyValue(x => x.SelectedDestinationInfo)
                .SubscribeUISafe(selectedDestination =>
                {
                    if (selectedDestination == null)
                    {
                        DestinationIcon = null;
                        DestinationName = null;
                        return;
                    }

                    DestinationIcon = NdImageProvider.GetImage(SelectedDestinationInfo.ItemType, false);
                    DestinationName = SelectedDestinationInfo.Name;
                }, exceptionLogger);

            // Any change of the five busy flags recomputes IsLoading as the OR of their current
            // values. For example, the tree finished loading but IsSessionCanceling true still
            // gives IsLoading true.
            Observable.Merge(
                    Observable.Merge(
                        Observable.Merge(
                                Observable.Merge(this.WhenAnyValue(viewModel => viewModel.IsSessionUpdating),
                                    TreeViewModel.WhenAnyValue(treeView => treeView.IsLoading)),
                                FinalScreenViewModel.WhenAnyValue(finalScreenViewModel => finalScreenViewModel.IsLoading)),
                            DocumentImportQueuedSessionsScreenViewModel.WhenAnyValue(treeView => treeView.IsLoading)),
                        this.WhenAnyValue(vm => vm.IsSessionCanceling))
                .Select(_ => TreeViewModel.IsLoading
                             || FinalScreenViewModel.IsLoading
                             || DocumentImportQueuedSessionsScreenViewModel.IsLoading
                             || IsSessionUpdating
                             || IsSessionCanceling)
                .SubscribeSafe((value) => IsLoading = value, exceptionLogger)
                .DisposeWith(this);

            // Every mode change, including the initial value, is persisted to user settings and
            // resets the screen to the initial view of the new mode.
            this.WhenAnyValue(viewModel => viewModel.DocumentImportMode)
                .SubscribeSafe(
                    (value) =>
                    {
                        userSettingsAdapter.SaveSelectedDocumentImportMode(DocumentImportMode);
                        SwitchDocumentImportModeUI();
                    },
                    exceptionLogger).DisposeWith(this);
            
            // Mode switching is re-evaluated whenever the view state, the busy flag, the queue
            // emptiness or the mode changes; see CheckDocumentImportModeSwitchingEnabled for the
            // rules.
            this.WhenAnyValue(vm => vm.ViewState, vm => vm.IsLoading, vm => vm.DocumentImportQueuedSessionsScreenViewModel.IsSessionsQueueEmpty, vm=> vm.DocumentImportMode,
                    (viewStateValue, isLoadingValue, isSessionsQueueEmptyValue, documentImportModeValue) => 
                        CheckDocumentImportModeSwitchingEnabled(viewStateValue, isLoadingValue, isSessionsQueueEmptyValue, documentImportModeValue))
                .SubscribeUISafe(value => IsDocumentImportModeSwitchingEnabled = value, exceptionLogger);
            
            // The queued sessions screen mirrors the online state of this tab.
            this.WhenAnyValue(vm => vm.IsOnlineMode)
                .SubscribeUISafe(value => DocumentImportQueuedSessionsScreenViewModel.IsOnlineMode = value, exceptionLogger);

            // On service start, the mode at the time the message arrives decides the restore path:
            // single-session mode restores the active session here, and failover mode loads the
            // queue in the next subscription.
            eventStream.Of<DocumentImportServiceStarted>()
                .Where(_ => DocumentImportMode == DocumentImportMode.AllImportAttributesInOneSession)
                .SubscribeUISafe(message => LoadActiveSession(message.UserId), exceptionLogger)
                .DisposeWith(this);
            
            eventStream.Of<DocumentImportServiceStarted>()
                .Where(_ => DocumentImportMode == DocumentImportMode.FailoverAllImportAttributesInOneSession)
                .SubscribeUISafe(message => LoadSessionsQueue(message.UserId), exceptionLogger)
                .DisposeWith(this);

            // Resume and pause are handled by mode inside OnImportServiceResumed and
            // OnImportServicePaused.
            eventStream.Of<DocumentImportServiceResumed>()
                .SubscribeUISafe(message => OnImportServiceResumed(message.UserId), exceptionLogger)
                .DisposeWith(this);

            eventStream.Of<DocumentImportServicePaused>()
                .SubscribeUISafe(_ => OnImportServicePaused(), exceptionLogger)
                .DisposeWith(this);

            // On service stop, any pending postponed enqueue is dropped, the UI goes back to its
            // initial screen, the queue list is emptied and processing is marked as stopped, so a
            // later start begins from scratch.
            eventStream.Of<DocumentImportServiceStopped>()
                .SubscribeUISafe(_ =>
                {
                    ReleasePostponedUploadStartingSubscription();
                    ClearSessionUi();
                    DocumentImportQueuedSessionsScreenViewModel.Clear();
                    isSessionQueueBeingProcessed = false;
                }, exceptionLogger)
                .DisposeWith(this);

            // Items pushed from outside join the tree only in the file-selection states. From the
            // queue report, or from a result screen in failover mode, the create-new-session
            // command first switches to NoFilesSelected. The when guard covers only the
            // UploadFinished label, and every other state ignores the message.
            eventStream.Of<InitializeDocumentImportSession>()
                .SubscribeUISafe(message =>
                {
                    switch (ViewState)
                    {
                        case DocumentImportViewState.NoFilesSelected:
                        case DocumentImportViewState.FilesSelected:
                            TreeViewModel.AddItemsFromFileSystem(message.ItemsForImporting, GetCancellationToken());
                            break;
                        
                        case DocumentImportViewState.QueuedSessionsReport:
                        case DocumentImportViewState.UploadFinished when DocumentImportMode == DocumentImportMode.FailoverAllImportAttributesInOneSession:
                            DocumentImportQueuedSessionsScreenViewModel.CreateNewSessionCommand.Execute(null);
                            TreeViewModel.AddItemsFromFileSystem(message.ItemsForImporting, GetCancellationToken());
                            break;
                    }
                }, exceptionLogger)
                .DisposeWith(this);
        }
        
        public IReactiveCommand<object> ShowBrowseFolderDialogCommand { get; }
        public IReactiveCommand<object> ShowBrowseDialogCommand { get; }
        public IReactiveCommand<object> DropCommand { get; }
        public IReactiveCommand<object> ShowCancelUploadConfirmationCommand { get; }
        public IReactiveCommand<object> FinishImportSessionCommand { get; }
        public IReactiveCommand<object> ViewResultDetailsCommand { get; }
        public IReactiveCommand<object> ViewImportSessionLogsCommand { get; }
        public IReactiveCommand<object> NavigateToImportSessionLogsCommand { get; }
        public DocumentImportTreeViewModel TreeViewModel { get; }
        public DocumentImportFinalScreenViewModel FinalScreenViewModel { get; }
        public DocumentImportDetailsScreenViewModel DetailsScreenViewModel { get; }
        public DocumentImportQueuedSessionsScreenViewModel DocumentImportQueuedSessionsScreenViewModel { get; }
        public DocumentImportSessionOperationConfirmationPopupViewModel DocumentImportSessionOperationConfirmationPopupViewModel { get; }


        public bool IsOnlineMode
        {
            get => isOnlineMode;
            set => this.RaiseAndSetIfChanged(ref isOnlineMode, value);
        }

        public string ActivityCenterTabName
        {
            get => activityCenterTabName;
            private set => this.RaiseAndSetIfChanged(ref activityCenterTabName, value);
        }

        public IReactiveCommand<object> UploadCommand { get; }
        public string ConfirmationText { get; }
        public ActivityCenterTab ActivityCenterTabType => ActivityCenterTab.DocumentImport;
        public bool ShowRefreshButton => false;
        public IReactiveCommand<object> RefreshCommand { get; }
        /// <summary>
        /// The tab is shown only when document import is enabled in the settings.
        /// </summary>
        public bool IsVisible => documentImportSettings.DocumentImportEnabled;
        public string TabButtonTooltip
        {
            get => tabButtonTooltip;
            set => this.RaiseAndSetIfChanged(ref tabButtonTooltip, value);
        }

        public bool ShowProgressInHeader
        {
            get => showProgressInHeader;
            set => this.RaiseAndSetIfChanged(ref showProgressInHeader, value);
        }
        public BitmapImage DestinationIcon
        {
            get => destinationIcon;
            set => this.RaiseAndSetIfChanged(ref destinationIcon, value);
        }
        public string DestinationName
        {
            get => destinationName;
            set => this.RaiseAndSetIfChanged(ref destinationName, value);
        }

        public StorageItemInfo SelectedDestinationInfo
        {
            get => selectedDestinationInfo;
            set => this.RaiseAndSetIfChanged(ref selectedDestinationInfo, value);
        }

        public IList<DocumentImportProfileAttribute> ProfileAttributes
        {
            get => profileAttributes;
            set => this.RaiseAndSetIfChanged(ref profileAttributes, value);
        }

        public bool AreProfileAttributesVisible
        {
            get => areProfileAttributesVisible;
            set => this.RaiseAndSetIfChanged(ref areProfileAttributesVisible, value);
        }

        public string ProfileAttributesWarning
        {
            get => profileAttributesWarning;
            set => this.RaiseAndSetIfChanged(ref profileAttributesWarning, value);
        }
        
        public IReactiveCommand<object> BackToInitialScreenCommand { get; }
        public IReactiveCommand<object> BackToItemsSelectionCommand { get; }
        public IReactiveCommand<object> CancelCommand { get; }
        public IReactiveCommand<object> SelectDestinationCommand { get; }
        public IReactiveCommand<object> BackToSessionsQueueCommand { get; }
        
        /// <summary>
        /// Only this class changes the view state; the bound view picks the screen from it.
        /// </summary>
        public DocumentImportViewState ViewState
        {
            get => viewState;
            private set => this.RaiseAndSetIfChanged(ref viewState, value);
        }

        public int FilesToUploadCount
        {
            get => filesToUploadCount;
            set => this.RaiseAndSetIfChanged(ref filesToUploadCount, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => this.RaiseAndSetIfChanged(ref isLoading, value);
        }
        
        private bool IsSessionUpdating
        {
            get => isSessionUpdating;
            set => this.RaiseAndSetIfChanged(ref isSessionUpdating, value);
        }

        public DocumentImportMode DocumentImportMode
        {
            get => documentImportMode;
            set => this.RaiseAndSetIfChanged(ref documentImportMode, value);
        }

        public bool IsDocumentImportModeSwitchingEnabled
        {
            get => isDocumentImportModeSwitchingEnabled;
            set => this.RaiseAndSetIfChanged(ref isDocumentImportModeSwitchingEnabled, value);
        }

        public bool IsSessionCanceling
        {
            get => isSessionCanceling;
            set => this.RaiseAndSetIfChanged(ref isSessionCanceling, value);
        }

        /// <summary>
        /// Reads the field rather than the property. Any mode other than
        /// AllImportAttributesInOneSession is checked as the queued, multi-session case.
        /// </summary>
        public bool CheckForOngoingUploads()
        {
            return documentImportMode == DocumentImportMode.AllImportAttributesInOneSession
                ? CheckForOngoingUploadsInSingleSessionMode()
                : CheckForOngoingUploadsInMultipleSessionsMode();
        }
        /// <summary>
        /// An upload in progress counts as ongoing. On the failed items report, it counts only
        /// while some failed item is retrying or waiting to retry; every other state returns false.
        /// </summary>
        private bool CheckForOngoingUploadsInSingleSessionMode()
        {
            if (ViewState == DocumentImportViewState.Uploading)
            {
                return true;
            }

            return ViewState == DocumentImportViewState.FailedItemsReport 
                ? DetailsScreenViewModel.ItemsCollection.Any(
                    item => item is FailedItemViewModel failedItem 
                            && (failedItem.IsRetrying || failedItem.IsPendingRetry))
                : false;
        }
        
        /// <summary>
        /// An upload is ongoing while any queued session is not Completed; an empty queue returns
        /// false.
        /// </summary>
        private bool CheckForOngoingUploadsInMultipleSessionsMode()
        {
            return DocumentImportQueuedSessionsScreenViewModel.ImportSessionItems.Any(
                session => session.SessionState != DocumentImportSessionItemState.Completed);
        }

        /// <summary>
        /// The busy flag is raised before the background task starts so the view shows loading at
        /// once. The session state then decides the screen: ReadyToUpload restores the editable
        /// session, InProgress resumes the upload, InFinalization cancels and shows an empty
        /// result, and Finalized shows the stored result.
        /// </summary>
        private void LoadActiveSession(string userId)
        {
            IsSessionUpdating = true;
            taskFactoryHelper.StartNew(async () =>
            {
                var cancellationToken = GetCancellationToken();
                await restoreSessionSemaphore.WaitAsync(cancellationToken);
                try
                {
                    var session = importSessionManager.GetActiveSession(userId, cancellationToken);
                    // Without an active session, or once it is completed, the user starts again
                    // from file selection.
                    if (session == null || session.SessionState == ImportSessionState.Completed)
                    {
                        ViewState = DocumentImportViewState.NoFilesSelected;
                        return;
                    }

                    switch (session.SessionState)
                    {
                        // The tree is restored with false for the second argument here, unlike the
                        // InProgress case. Id, file count, destination and attributes are rebuilt
                        // so that Upload and Back work as they would after a fresh save; for
                        // example, root items holding 3 and 5 files give FilesToUploadCount 8.
                        case ImportSessionState.ReadyToUpload:
                            ViewState = DocumentImportViewState.ReadyToUpload;

                            await TreeViewModel.LoadCurrentSession(session?.RootItems, false, cancellationToken)
                                .ConfigureAwait(false);
                            currentSessionId = session.SessionId;
                            
                            FilesToUploadCount = session.RootItems.Aggregate(0,
                                (filesCount, item) => filesCount + item.FilesCount);
                            SelectedDestinationInfo = echoingServiceAdapter.GetContainerInfo(
                                session.DestinationId).Result;
                            CreateProfileAttributesCollection(session.ProfileAttributes);
                            break;

                        // The tree must be fully loaded before SwitchToUploadingViewState asks it
                        // to prepare for upload events. Scheduling may be deferred until the tab
                        // is online.
                        case ImportSessionState.InProgress:
                            ViewState = DocumentImportViewState.Uploading;

                            await TreeViewModel.LoadCurrentSession(session?.RootItems, true, cancellationToken).ConfigureAwait(false);
                            TreeViewModel.WaitForTreeToLoad(cancellationToken);
                            SwitchToUploadingViewState();
                            ScheduleImportSession();
                            break;

                        // A session caught in finalization is cancelled, and the final screen is
                        // loaded without a session object.
                        case ImportSessionState.InFinalization:
                            await importSessionManager.CancelSessionUpload(userId);
                            ShowFinalScreen();
                            break;

                        // Passing true makes the final screen reopen failed-item details and
                        // reschedule manual retries once its result has loaded.
                        case ImportSessionState.Finalized:
                            ShowFinalScreen(session, true);
                            break;
                    }
                }
                finally
                {
                    IsSessionUpdating = false;
                    restoreSessionSemaphore.Release();
                }
            });
        }

        /// <summary>
        /// Only failover mode tracks queue processing. Clearing the flag under the queue semaphore
        /// lets the next resume call StartSessionQueueProcessing to pick the active session up
        /// again. The wait here is synchronous.
        /// </summary>
        private void OnImportServicePaused()
        {
            if (documentImportMode != DocumentImportMode.FailoverAllImportAttributesInOneSession)
            {
                return;
            }

            var cancellationToken = GetCancellationToken();
            sessionQueueSemaphore.Wait(cancellationToken);

            try
            {
                isSessionQueueBeingProcessed = false;
            }
            finally
            {
                sessionQueueSemaphore.Release();
            }
        }
        
        /// <summary>
        /// In failover mode, a resume restarts queue processing. In single-session mode, an
        /// in-progress session is re-enqueued only if the view is still Uploading, and a finalized
        /// session resumes its retries only while the failed items report is open. Any other state
        /// does nothing.
        /// </summary>
        private void OnImportServiceResumed(string userId)
        {
            taskFactoryHelper.StartNew(async () =>
            {
                var cancellationToken = GetCancellationToken();
                await restoreSessionSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    if (DocumentImportMode == DocumentImportMode.FailoverAllImportAttributesInOneSession)
                    {
                        await StartSessionQueueProcessing().ConfigureAwait(false);
                        return;
                    }

                    var session = importSessionManager.GetActiveSession(userId, cancellationToken);
                    if (session == null || session.SessionState == ImportSessionState.Completed)
                    {
                        return;
                    }

                    switch (session.SessionState)
                    {
                        case ImportSessionState.InProgress when ViewState == DocumentImportViewState.Uploading:
                            ScheduleImportSession();
                            break;

                        case ImportSessionState.Finalized:
                            if (ViewState == DocumentImportViewState.FailedItemsReport)
                            {
                                DetailsScreenViewModel.ResumeRetries();
                            }

                            break;
                    }
                }
                finally
                {
                    restoreSessionSemaphore.Release();
                }
            });
        }

        /// <summary>
        /// Only the single chosen folder path is added, and only when the dialog returns OK; the
        /// new-folder button is hidden.
        /// </summary>
        private void OnShowBrowseFolderDialog(object obj)
        {
            var dialog = new FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            TreeViewModel.AddItemsFromFileSystem(new[] {dialog.SelectedPath}, GetCancellationToken());
        }

        /// <summary>
        /// Several files can be selected; a cancelled or closed dialog adds nothing.
        /// </summary>
        private void OnShowBrowseDialog(object obj)
        {
            var browseDialog = new Microsoft.Win32.
                OpenFileDialog
                {
                    Multiselect = true
                };

            if (!browseDialog.ShowDialog().GetValueOrDefault())
            {
                return;
            }

            TreeViewModel.AddItemsFromFileSystem(browseDialog.FileNames, GetCancellationToken());
        }
        
        /// <summary>
        /// The drop payload must be an IEnumerable&lt;string&gt; of paths; any other payload is
        /// ignored. The paths are copied to a list before being handed to the tree.
        /// </summary>
        private void OnDrop(object obj)
        {
            var names = obj as IEnumerable<string>;
            var droppedPaths = names?.ToList();
            if (droppedPaths != null)
            {
                TreeViewModel.AddItemsFromFileSystem(droppedPaths, GetCancellationToken());
            }
        }

        /// <summary>
        /// Cancellation runs before ClearSessionInDatabase, so a save still running sees a
        /// cancelled token; the delete waits for that save, so a freshly created session is removed
        /// too. The tree items are kept and only the destination, attributes and saved session are
        /// discarded.
        /// </summary>
        private void OnBackToItemsSelectionCommand(object obj)
        {
            try
            {
                IsSessionUpdating = true;
                TriggerCancellation();
                ClearSessionInDatabase();
                ClearEditingSessionData();
                SelectedDestinationInfo = null;
                ProfileAttributes?.Clear();
                ViewState = DocumentImportViewState.FilesSelected;
            }
            finally
            {
                IsSessionUpdating = false;
            }
        }

        /// <summary>
        /// Like going back to item selection, but it also drops a pending postponed enqueue and
        /// clears the whole UI, tree included, ending on the initial screen for the mode.
        /// </summary>
        private void OnCancel(object obj)
        {
            try
            {
                IsSessionUpdating = true;
                ReleasePostponedUploadStartingSubscription();
                TriggerCancellation();
                ClearSessionInDatabase();
                ClearEditingSessionData();
                ClearSessionUi();
            }
            finally
            {
                IsSessionUpdating = false;
            }
        }

        /// <summary>
        /// The view switches to Uploading first, which subscribes to the upload-finished message
        /// before the session is queued and enqueued. The editing id is then cleared so the session
        /// is no longer treated as editable.
        /// </summary>
        private void OnUpload()
        {
            SwitchToUploadingViewState();

            var userId = fileExplorerAdapter.GetCurrentUserId().Result;
            importSessionManager.QueueSession(userId, currentSessionId.Value);
            importSessionManager.EnqueueActiveImportSession(userId);

            ClearEditingSessionData();
        }
        
        /// <summary>
        /// Both flags are raised at once and cleared by the background task. If the manager reports
        /// the session as cancelled, the tree is cleared and an empty final screen is shown;
        /// otherwise the current screen stays.
        /// </summary>
        private void OnCancelUpload()
        {
            IsSessionUpdating = true;
            IsSessionCanceling = true;

            taskFactoryHelper.StartNew(() => {
                bool isSessionCanceled = false;
                try
                {
                    isSessionCanceled = importSessionManager.CancelSessionUpload(
                        fileExplorerAdapter.GetCurrentUserId().Result).GetAwaiter().GetResult();
                }
                finally
                {
                    IsSessionUpdating = false;
                }

                if (isSessionCanceled)
                {
                    TreeViewModel.Clear();
                    ShowFinalScreen();
                }

                // Reached only when the cancel call returns without throwing.
                IsSessionCanceling = false;
            });
        }

        /// <summary>
        /// The view shows SelectDestination while the dialog is open and returns to the earlier
        /// state if the dialog is not confirmed. When the tree holds any folder, cabinets are
        /// hidden from the dialog's navigation tree.
        /// </summary>
        private void OnSelectDestination(object obj)
        {
            var previousViewState = ViewState;
            ViewState = DocumentImportViewState.SelectDestination;
            var viewModel = injectionContainer.Resolve<ContainerSelectionDialogViewModel>();
            var treeViewContainsFolders = TreeViewModel.Items.OfType<FolderItemViewModel>().Any();
            viewModel.NavigationTreeViewModel.ItemTypesToIgnore =
                treeViewContainsFolders ? new List<StorageItemType> { StorageItemType.Cabinet } : null;

            viewModel.Initialize(
                Resources.SelectImportLocationDialogTitle,
                Resources.SelectImportLocationDialogOkButtonCaption,
                null,
                null,
                true,
                false,
                destinationForbiddenContainerTypes,
                false,
                null,
                false,
                true,
                documentImportSettings.AllowImportToClosedAttributes);

            viewModel.IsNewDocument = true;
            var result = dialogFactory.ShowDialog<ContainerSelectionDialog>(viewModel, true).NullCheck(i => i.Value);
            if (!result)
            {
                ViewState = previousViewState;
                return;
            }

            // Setting the destination updates its icon and name. The view shows ReadyToUpload at
            // once while the session is saved in the background; the dialog view model is disposed
            // after the save, whether it succeeded or failed.
            SelectedDestinationInfo = viewModel.NavigationTreeViewModel.PopulatedDirectory.Model;

            var cancellationToken = GetCancellationToken();
            ViewState = DocumentImportViewState.ReadyToUpload;
            saveSessionTask = taskFactoryHelper.StartNew(() => SaveNewSessionHandler(viewModel, cancellationToken))
                .ContinueWith(_ =>
                {
                    viewModel.Dispose();
                });
        }

        /// <summary>
        /// The upload-finished subscription is recreated so exactly one is live. If the tree cannot
        /// prepare for upload events, the header shows the initializing tab name and progress until
        /// the first status message arrives.
        /// </summary>
        private void SwitchToUploadingViewState()
        {
            ViewState = DocumentImportViewState.Uploading;
            ReleaseSessionUploadFinishedSubscription();
            CreateSessionUploadFinishedSubscription();

            if (!TreeViewModel.PrepareForUploadingEvents())
            {
                ShowProgressInHeader = true;
                ActivityCenterTabName = Resources.InitializingDocumentImportUploadTabName;
                uploadStartedSubscription = eventStream.Of<DocumentImportStatusMessage>().SubscribeSafe(_ =>
                {
                    HideInitializingMessage();
                },
                exceptionLogger);
            }
        }

        /// <summary>
        /// Can be called repeatedly; it restores the normal tab name and disposes the status
        /// subscription if one exists.
        /// </summary>
        private void HideInitializingMessage()
        {
            ShowProgressInHeader = false;
            ActivityCenterTabName = Resources.Upload;
            uploadStartedSubscription?.Dispose();
            uploadStartedSubscription = null;
        }

        /// <summary>
        /// Looks up the cabinet that holds the chosen container, then saves a session with the
        /// destination details, the active profile attributes and the tree's root items. The
        /// editing session id is also stored in user settings, so LoadSessionsQueue can restore the
        /// session in ReadyToUpload state after a restart.
        /// </summary>
        private void SaveNewSessionHandler(ContainerSelectionDialogViewModel viewModel,
            CancellationToken cancellationToken)
        {
            try
            {
                IsSessionUpdating = true;
                var containerInfo =
                    fileExplorerAdapter.GetItemCabinet(viewModel.NavigationTreeViewModel.PopulatedDirectory
                        .Model).Result;

                var session = importSessionManager.SaveNewSession(
                    fileExplorerAdapter.GetCurrentUserId().Result,
                    viewModel.NavigationTreeViewModel.PopulatedDirectory.Model.Id,
                    ((int) viewModel.NavigationTreeViewModel.PopulatedDirectory.Model.ItemType),
                    viewModel.NavigationTreeViewModel.PopulatedDirectory.Model.Name,
                    containerInfo.Id,
                    containerInfo.RepositoryId,
                    viewModel.ProfileAttributes
                        .Where(attribute => attribute.IsActive)
                        .Select(CreateDocumentImportProfileAttribute)
                        .ToList(),
                    TreeViewModel.RootItems.Select(item => item.Model).ToList(), cancellationToken);

                currentSessionId = session.SessionId;
                FilesToUploadCount = session.RootItems.Aggregate(0,
                    (filesCount, item) => filesCount + item.FilesCount);

                CreateProfileAttributesCollection(session.ProfileAttributes);

                userSettingsAdapter.SaveDocumentImportEditingSessionId(session.SessionId);
            }
            finally
            {
                IsSessionUpdating = false;
                // Cleared in finally, so ClearSessionInDatabase does not wait on a save that has
                // already ended.
                saveSessionTask = null;
            }
        }

        /// <summary>
        /// Converts a dialog attribute into its stored form. For a cabinet destination it is sent
        /// to the server only when it has a non-empty value; elsewhere its IsSpecified flag
        /// decides.
        /// </summary>
        private DocumentImportProfileAttribute CreateDocumentImportProfileAttribute(ProfileAttributeViewModel attribute)
        {
            var ndDocumentAttribute = attribute.Model.ToNdDocumentAttribute(true, false);

            var isAttributeEnabled = SelectedDestinationInfo.ItemType.IsCabinet()
                ? !string.IsNullOrEmpty(attribute.Model.Value)
                : attribute.Model.IsSpecified;

            // A date attribute with non-empty text is stored formatted with the current culture's
            // short date pattern; every other value is kept as entered.
            var attributeValueToSave =
                attribute.Model.Definition.Type == NdAttributeType.Date &&
                !string.IsNullOrEmpty(attribute.AttributeValue)
                    ? attribute.DateAttributeValue.ToString(System.Globalization.CultureInfo.CurrentCulture
                        .DateTimeFormat.ShortDatePattern)
                    : attribute.AttributeValue;

            return new DocumentImportProfileAttribute
            {
                Value = ndDocumentAttribute,
                SendToServer = isAttributeEnabled,
                ValueString = attributeValueToSave,
                DescriptionString = attribute.AttributeDescription,
                Name = attribute.Model.Definition.Name,
                Type = attribute.Model.Definition.Type,
                DefaultToCurrentDate = attribute.Model.Definition.DefaultToCurrentDate,
                MaxLength = attribute.Model.Definition.MaxLength,
                AppendLocalPath = attribute.Model.Definition.IsImportSourcePathAttribute,
                ForceUppercase = attribute.Model.Definition.ForceUppercase
            };
        }

        /// <summary>
        /// Copies the session's list, so later clearing of ProfileAttributes leaves the session's
        /// own list untouched. The section is visible only when at least one attribute exists, and
        /// a warning naming the first source-path attribute is shown when that attribute already
        /// has a non-blank value.
        /// </summary>
        private void CreateProfileAttributesCollection(
            List<DocumentImportProfileAttribute> sessionProfileAttributes)
        {
            ProfileAttributes = new List<DocumentImportProfileAttribute>(sessionProfileAttributes);
            AreProfileAttributesVisible = ProfileAttributes.Any();

            var sourcePathAttribute = ProfileAttributes.FirstOrDefault(i => i.AppendLocalPath);
            ProfileAttributesWarning = sourcePathAttribute != null &&
                                       !string.IsNullOrWhiteSpace(sourcePathAttribute.ValueString)
                ? string.Format(Resources.DocumentImportSourcePathAttributeWarningFormat, sourcePathAttribute.Name)
                : string.Empty;
        }

        /// <summary>
        /// Cancel, dispose and null run under the lock so GetCancellationToken never hands out a
        /// token from a disposed source; the next call creates a fresh one.
        /// </summary>
        private void TriggerCancellation()
        {
            lock (cancellationSourceLock)
            {
                cancellationSource?.Cancel();
                cancellationSource?.Dispose();
                cancellationSource = null;
            }
        }

        /// <summary>
        /// Waits for any running save first, so a session that is still being created is deleted
        /// too. Does nothing when no session id is set.
        /// </summary>
        private void ClearSessionInDatabase()
        {
            saveSessionTask?.Wait();
            if (currentSessionId != null)
            {
                importSessionManager.DeleteSession(fileExplorerAdapter.GetCurrentUserId().Result,
                    (Guid) currentSessionId);
                currentSessionId = null;
            }
        }

        /// <summary>
        /// Forgets the editing session in memory and in user settings without deleting it from the
        /// manager.
        /// </summary>
        private void ClearEditingSessionData()
        {
            userSettingsAdapter.SaveDocumentImportEditingSessionId(null);
            currentSessionId = null;
        }

        /// <summary>
        /// Returns a token from the current source, creating it on first use; every caller until
        /// the next TriggerCancellation shares the same token.
        /// </summary>
        private CancellationToken GetCancellationToken()
        {
            lock (cancellationSourceLock)
            {
                return (cancellationSource = cancellationSource ?? new CancellationTokenSource()).Token;
            }
        }

        /// <summary>
        /// The cancellation source is disposed without being cancelled; subscriptions and children
        /// registered with DisposeWith are left to the base class.
        /// </summary>
        public override void Dispose()
        {
            ReleaseSessionUploadFinishedSubscription();

            if (cancellationSource != null)
            {
                cancellationSource.Dispose();
                cancellationSource = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Resets every screen, closes the confirmation popup and ends on the initial view of the
        /// current mode.
        /// </summary>
        private void ClearSessionUi()
        {
            HideInitializingMessage();
            SelectedDestinationInfo = null;
            ProfileAttributes?.Clear();
            TreeViewModel.Clear();
            FinalScreenViewModel.Clear();
            DetailsScreenViewModel.Clear();
            DocumentImportSessionOperationConfirmationPopupViewModel.ForceClosePopup();
            SetImportSessionInitialScreen();
        }

        /// <summary>
        /// With no session, the final screen loads whatever result it can obtain itself. When
        /// manual retries should resume, the subscription is made before loading starts, so it
        /// catches the IsLoading change to false; skipInitial and Take(1) make it a one-shot.
        /// </summary>
        private void ShowFinalScreen(ImportSession session = null, bool resumeManualRetries = false)
        {
            HideInitializingMessage();
            ViewState = DocumentImportViewState.UploadFinished;

            if (resumeManualRetries)
            {
                FinalScreenViewModel.ObservableForProperty(viewModel => viewModel.IsLoading, false, true)
                    .Where(change => !change.Value)
                    .Take(1)
                    .SubscribeSafe(_ => OnFinalScreenLoaded(), exceptionLogger);
            }
            
            FinalScreenViewModel.LoadImportSessionResult(session);
        }

        /// <summary>
        /// Opens the details screen and reschedules retries only when at least one unsuccessful
        /// item is flagged to reschedule a manual retry.
        /// </summary>
        private void OnFinalScreenLoaded()
        {
            if (FinalScreenViewModel.UnsuccessfulItems.Any(item => item.RescheduleManualRetry))
            {
                OnViewResultDetails(null);
                DetailsScreenViewModel.RescheduleManualRetries();
            }
        }

        /// <summary>
        /// Final reports are generated before the session is finished. The UI is cleared only when
        /// both steps return normally, while the busy flag is reset either way.
        /// </summary>
        private void OnFinishImportSession(object obj)
        {
            IsSessionUpdating = true;
            taskFactoryHelper.StartNew(() =>
            {
                try
                {
                    var userId = fileExplorerAdapter.GetCurrentUserId().Result;

                    GenerateImportSessionReports(userId, true);
                    importSessionManager.FinishImportSession(userId, true);
                }
                finally
                {
                    IsSessionUpdating = false;
                }

                ClearSessionUi();
            });
        }

        /// <summary>
        /// Each unsuccessful item is wrapped in a newly created failed-item view model. When the
        /// argument is a FailureCategory, the details list also tries to scroll to that category.
        /// </summary>
        private void OnViewResultDetails(object obj)
        {
            try
            {
                IsSessionUpdating = true;
                DetailsScreenViewModel.Initialize(
                    FinalScreenViewModel.UnsuccessfulItems.Select(item =>
                    {
                        var itemViewModel = viewModelFactory.CreateFailedItemViewModel();
                        itemViewModel.Initialize(item);
                        return itemViewModel;
                    }));

                ViewState = DocumentImportViewState.FailedItemsReport;

                if (obj is FailureCategory failureCategory)
                    DetailsScreenViewModel.TryScrollToCategory(failureCategory);
            }
            finally
            {
                IsSessionUpdating = false;
            }
        }

        /// <summary>
        /// Returns to the final screen without reloading a specific session.
        /// </summary>
        private void OnCloseDetails(object obj)
        {
            DetailsScreenViewModel.Clear();
            ShowFinalScreen();
        }

        /// <summary>
        /// A finalized session already has its reports, so its folder is opened; otherwise interim
        /// reports are generated, which also opens their folder.
        /// </summary>
        private void OnViewImportSessionLogs(object obj)
        {
            IsSessionUpdating = true;
            taskFactoryHelper.StartNew(() =>
            {
                if (FinalScreenViewModel.IsSessionFinalized)
                {
                    OpenReportFolder(FinalScreenViewModel.ReportsFolderPath);
                }
                else
                {
                    GenerateImportSessionReports(fileExplorerAdapter.GetCurrentUserId().Result, false);
                }

                IsSessionUpdating = false;
            });
        }

        /// <summary>
        /// Failure to open the folder is logged and reported to the user in a message box instead
        /// of being thrown.
        /// </summary>
        private void OpenReportFolder(string reportsFolderPath)
        {
            try
            {
                processesHelper.StartProcess(reportsFolderPath);
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception, true, false);
                dialogFactory.ShowMessageBox(Resources.FailedToOpenImportSessionReportFolderErrorMessage,
                    NomencaoreResources.DialogCaption, MessageBoxButton.OK, MessageBoxImage.Hand,
                    MessageBoxResult.None, false);
            }
        }

        /// <summary>
        /// Opens the reports folder of the active session; errors here are not caught.
        /// </summary>
        private void OnNavigateToImportSessionLogs(object obj)
        {
            IsSessionUpdating = true;
            taskFactoryHelper.StartNew(() =>
            {
                var reportsFolderPath =
                    importSessionManager.GetActiveImportSessionReportsFolder(
                        fileExplorerAdapter.GetCurrentUserId().Result);
                
                processesHelper.StartProcess(reportsFolderPath);
                IsSessionUpdating = false;
            });
        }

        private void ReleaseSessionUploadFinishedSubscription()
        {
            sessionUploadFinishedSubscription?.Dispose();
            sessionUploadFinishedSubscription = null;
        }

        /// <summary>
        /// In failover mode, a finished message moves the queue on only when it matches the active
        /// queued session, and only under the queue semaphore. In single-session mode it is ignored
        /// once a result screen is showing; otherwise the popup is closed, the final screen shown
        /// and a finished notification pushed.
        /// </summary>
        private void CreateSessionUploadFinishedSubscription()
        {
            sessionUploadFinishedSubscription = eventStream
                .Of<DocumentImportSessionUploadFinishedMessage>()
                .SubscribeSafe(message =>
                {
                    if (DocumentImportMode == DocumentImportMode.FailoverAllImportAttributesInOneSession)
                    {
                        var cancellationToken = GetCancellationToken();
                        taskFactoryHelper.StartNew(() =>
                        {
                            sessionQueueSemaphore.Wait(cancellationToken);
                            var activeQueuedSession = DocumentImportQueuedSessionsScreenViewModel.ImportSessionItems
                                .FirstOrDefault(session => session.IsActive);
                            try
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                if (activeQueuedSession.ImportSessionId == message.SessionId)
                                {
                                    MoveToNextImportSession(activeQueuedSession, cancellationToken).GetAwaiter().GetResult();
                                }
                            }
                            finally
                            {
                                sessionQueueSemaphore.Release();
                            }
                        });
                        return;
                    }

                    // Guards against a second finished message replacing a result or failed-items
                    // screen that is already open.
                    if (ViewState == DocumentImportViewState.UploadFinished
                        || ViewState == DocumentImportViewState.FailedItemsReport)
                    {
                        return;
                    }

                    DocumentImportSessionOperationConfirmationPopupViewModel.ForceClosePopup();
                    ShowFinalScreen();
                    
                    eventStream.Push(new PushDocumentImportFinishedNotificationMessage());
                }, exceptionLogger);
        }

        /// <summary>
        /// Online, the active session is enqueued at once. Offline, a one-shot subscription
        /// replaces any earlier one and enqueues when IsOnlineMode next becomes true; the initial
        /// false value is filtered out.
        /// </summary>
        private void ScheduleImportSession()
        {
            if (IsOnlineMode)
            {
                importSessionManager.EnqueueActiveImportSession(fileExplorerAdapter.GetCurrentUserId().Result);
            }
            else
            {
                ReleasePostponedUploadStartingSubscription();
                postponedUploadStartingSubscription = this.WhenAnyValue(viewModel => viewModel.IsOnlineMode)
                    .Where(isOnlineModeValue => isOnlineModeValue)
                    .Take(1)
                    .SubscribeSafe(_ => importSessionManager.EnqueueActiveImportSession(
                            fileExplorerAdapter.GetCurrentUserId().Result),
                        exceptionLogger);
            }
        }
        
        private void ReleasePostponedUploadStartingSubscription()
        {
            postponedUploadStartingSubscription?.Dispose();
            postponedUploadStartingSubscription = null;
        }

        /// <summary>
        /// Final reports are generated quietly. Interim reports also open their folder and show a
        /// message box on failure. Errors are always logged and never rethrown.
        /// </summary>
        private void GenerateImportSessionReports(string userId, bool isFinalReport)
        {
            try
            {
                var reportsFolderPath = importSessionManager.GenerateImportSessionReports(userId, isFinalReport);
                if (!isFinalReport)
                {
                    OpenReportFolder(reportsFolderPath);
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception, true, false);

                if (!isFinalReport)
                {
                    dialogFactory.ShowMessageBox(Resources.FailedToGenerateImportSessionReportErrorMessage,
                        NomencaoreResources.DialogCaption, MessageBoxButton.OK, MessageBoxImage.Hand,
                        MessageBoxResult.None, false);
                }
            }
        }
        
        /// <summary>
        /// Used whenever the mode changes or the user returns to the start, so the screen and the
        /// tree agree with the mode.
        /// </summary>
        private void SwitchDocumentImportModeUI()
        {
            SetImportSessionInitialScreen();
            TreeViewModel.SetDocumentImportMode(DocumentImportMode);
        }
        
        /// <summary>
        /// Single-session mode starts on NoFilesSelected; any other mode starts on the queue
        /// report.
        /// </summary>
        private void SetImportSessionInitialScreen()
        {
            ViewState = DocumentImportMode == DocumentImportMode.AllImportAttributesInOneSession
                ? DocumentImportViewState.NoFilesSelected
                : DocumentImportViewState.QueuedSessionsReport;
        }

        /// <summary>
        /// Switching is off while loading. In single-session mode it is on only in NoFilesSelected;
        /// otherwise only on the queue report with an empty queue. For example, the queue report
        /// with one queued session and nothing loading gives false.
        /// </summary>
        private bool CheckDocumentImportModeSwitchingEnabled(DocumentImportViewState viewStateValue, bool isLoadingValue, bool isSessionsQueueEmptyValue,
            DocumentImportMode documentImportModeValue)
        {
            if (isLoadingValue)
            {
                return false;
            }

            if (documentImportModeValue == DocumentImportMode.AllImportAttributesInOneSession)
            {
                return viewStateValue == DocumentImportViewState.NoFilesSelected;
            }

            return viewStateValue == DocumentImportViewState.QueuedSessionsReport && isSessionsQueueEmptyValue;
        }
        
        /// <summary>
        /// Loads the queue, then restores a session that was saved but not queued when user
        /// settings hold its id and the manager still returns it. Such a session reopens in
        /// ReadyToUpload; otherwise the queue report is shown. Queue processing starts in both
        /// cases.
        /// </summary>
        private void LoadSessionsQueue(string userId)
        {
            taskFactoryHelper.StartNew(async () =>
            {
                var cancellationToken = GetCancellationToken();
                await restoreSessionSemaphore.WaitAsync(cancellationToken);
                try
                {
                    DocumentImportQueuedSessionsScreenViewModel.LoadSessionsQueue(userId, cancellationToken);
                    
                    var idOfSessionInEditingState = userSettingsAdapter.GetDocumentImportEditingSessionId();
                    var sessionInEditingState = idOfSessionInEditingState.HasValue
                        ? importSessionManager.GetSession(userId, idOfSessionInEditingState.Value, cancellationToken)
                        : null;

                    if (sessionInEditingState != null)
                    {
                        var sessionRootItems =
                            importSessionManager.GetSessionItems(userId, sessionInEditingState.SessionId, cancellationToken);
                        
                        await TreeViewModel.LoadCurrentSession(sessionRootItems, false, cancellationToken).ConfigureAwait(false);
                        currentSessionId = sessionInEditingState.SessionId;
                            
                        // Computed from the item list returned by the manager, not from the
                        // session object.
                        FilesToUploadCount = sessionRootItems.Aggregate(0,
                            (filesCount, item) => filesCount + item.FilesCount);
                        SelectedDestinationInfo = echoingServiceAdapter.GetContainerInfo(
                            sessionInEditingState.DestinationId).Result;
                        CreateProfileAttributesCollection(sessionInEditingState.ProfileAttributes);
                        ViewState = DocumentImportViewState.ReadyToUpload;
                    }
                    else
                    {
                        ViewState = DocumentImportViewState.QueuedSessionsReport;
                    }

                    await StartSessionQueueProcessing().ConfigureAwait(false);
                }
                finally
                {
                    restoreSessionSemaphore.Release();
                }
            });
        }

        /// <summary>
        /// Starting a new session only switches the view; the tree, destination and attributes are
        /// filled in by the following steps.
        /// </summary>
        private void OnCreateNewSession(object obj)
        {
            ViewState = DocumentImportViewState.NoFilesSelected;
        }

        /// <summary>
        /// A null argument is ignored, and any other type throws InvalidCastException. The final
        /// screen is filled from the stored report data instead of being reloaded.
        /// </summary>
        private void OnViewSessionResult(object session)
        {
            var importSession = (DocumentImportSessionItemViewModel) session;
            if (importSession == null)
            {
                return;
            }

            FinalScreenViewModel.SetImportSessionResultData(
                importSession.ImportSessionReport,
                importSession.ReportsFolderPath,
                importSession.DestinationId,
                importSession.DestinationType);
            ViewState = DocumentImportViewState.UploadFinished;
        }
        
        /// <summary>
        /// Pending sessions may be deleted, initializing or uploading ones may be cancelled, and
        /// completed ones are released for deletion and removed from the list at once; a finalizing
        /// session is left as it is. Rejecting a delete restarts processing, because
        /// ActivateNextQueuedSession skips the session whose popup is open.
        /// </summary>
        private void OnDeleteOrCancelSession(object session)
        {
            var sessionItem = (DocumentImportSessionItemViewModel) session;
            if (sessionItem == null)
            {
                return;
            }

            switch (sessionItem.SessionState)
            {
                case DocumentImportSessionItemState.PendingUpload:
                    ShowDeleteSessionConfirmation(sessionItem.ImportSessionId,
                        confirmAction: sessionId => { DeleteQueuedSession(sessionItem); },
                        rejectAction: sessionId =>
                        {
                            StartSessionQueueProcessing().ConfigureAwait(false);
                        });
                    break;

                case DocumentImportSessionItemState.UploadInitialization:
                case DocumentImportSessionItemState.Uploading:
                    ShowCancelSessionConfirmation(sessionItem.ImportSessionId,
                        confirmAction: sessionId => { CancelQueuedSession(sessionItem); },
                        rejectAction: null);
                    break;

                case DocumentImportSessionItemState.Completed:
                    importSessionManager.AllowToDeleteSessions(
                        fileExplorerAdapter.GetCurrentUserId().Result,
                        new List<Guid> {sessionItem.ImportSessionId});

                    DocumentImportQueuedSessionsScreenViewModel.ImportSessionItems.Remove(sessionItem);
                    break;
            }
        }
        
        /// <summary>
        /// Runs in the background. The edited session is queued and added to the list, the editing
        /// state and UI are cleared, and queue processing is started synchronously; it does nothing
        /// if a session is already being processed.
        /// </summary>
        private void OnAddNewSessionToQueue()
        {
            taskFactoryHelper.StartNew(() =>
            {
                var cancellationToken = GetCancellationToken();
                var userId = fileExplorerAdapter.GetCurrentUserId().Result;
                importSessionManager.QueueSession(userId, currentSessionId.Value);
                DocumentImportQueuedSessionsScreenViewModel
                    .AddItemToSessionsQueue(userId, currentSessionId.Value, cancellationToken);

                ClearEditingSessionData();
                ClearSessionUi();

                StartSessionQueueProcessing().GetAwaiter().GetResult();
            });
        }

        /// <summary>
        /// Under the queue semaphore it returns early if processing is already running. Otherwise
        /// it re-subscribes to upload-finished messages and inspects the active session: unfinished
        /// sessions are scheduled, pending ones first switch to initialization and get their
        /// progress; completed or finalizing ones move the queue on; with no active session, the
        /// next eligible one is activated.
        /// </summary>
        private async Task StartSessionQueueProcessing()
        {
            var cancellationToken = GetCancellationToken();
            await sessionQueueSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (isSessionQueueBeingProcessed)
                {
                    return;
                }

                ReleaseSessionUploadFinishedSubscription();
                CreateSessionUploadFinishedSubscription();

                var activeSession = DocumentImportQueuedSessionsScreenViewModel.ImportSessionItems
                    .FirstOrDefault(session => session.IsActive);

                if (activeSession != null)
                {
                    switch (activeSession.SessionState)
                    {
                        case DocumentImportSessionItemState.PendingUpload:
                        case DocumentImportSessionItemState.UploadInitialization:
                        case DocumentImportSessionItemState.Uploading:
                            if (activeSession.SessionState == DocumentImportSessionItemState.PendingUpload)
                            {
                                activeSession.SwitchToUploadInitializationState();
                                LoadProgressForImportSession(activeSession, cancellationToken);
                            }

                            ScheduleImportSession();
                            isSessionQueueBeingProcessed = true;
                            break;

                        case DocumentImportSessionItemState.Completed:
                        case DocumentImportSessionItemState.UploadFinalizing:
                            // A session whose cancellation is not flagged incomplete counts as
                            // cancelled; otherwise cancellation is retried, and the queue moves on
                            // only if it succeeds now.
                            var isActiveSessionCanceled = !activeSession.IsSessionCancelationIncomplete
                                                          || await importSessionManager.CancelSessionUpload(
                                                              fileExplorerAdapter.GetCurrentUserId().Result);
                            if (isActiveSessionCanceled)
                            {
                                await MoveToNextImportSession(activeSession, cancellationToken).ConfigureAwait(false);
                            }

                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    // With no active session, finalizing is skipped and the first eligible queued
                    // session is activated.
                    await MoveToNextImportSession(null, cancellationToken).ConfigureAwait(false);
                }
            }
            finally
            {
                sessionQueueSemaphore.Release();
            }
        }

        /// <summary>
        /// Finalizes the given session, which may be null, then activates the next one and asks the
        /// queue screen to refresh its clear button.
        /// </summary>
        private async Task MoveToNextImportSession(DocumentImportSessionItemViewModel activeSession,
            CancellationToken cancellationToken)
        {
            var userId = fileExplorerAdapter.GetCurrentUserId().Result;
            await FinalizeQueuedSession(activeSession, userId).ConfigureAwait(false);
            await ActivateNextQueuedSession(userId, cancellationToken).ConfigureAwait(false);
            DocumentImportQueuedSessionsScreenViewModel.InvalidateClearButtonState();
        }

        /// <summary>
        /// The report and the finished session come from a background task. The item switches to
        /// finalizing first and to completed with the report and folder path once the task ends.
        /// </summary>
        private async Task FinalizeQueuedSession(DocumentImportSessionItemViewModel session, string userId)
        {
            if (session != null)
            {
                ImportSessionShort updatedActiveSession = null;
                session.SwitchToFinalizingState();
                await taskFactoryHelper.StartNew(() =>
                {
                    GenerateImportSessionReports(userId, true);
                    updatedActiveSession = importSessionManager.FinishImportSession(userId, false);
                }).ConfigureAwait(false);
                session.SwitchToCompletedState(
                    updatedActiveSession.ImportSessionReport,
                    updatedActiveSession.ReportsFolderPath);
            }
        }

        /// <summary>
        /// The next session is the first one that is neither active nor completed. It is skipped
        /// while the confirmation popup is open for it, leaving processing stopped until that popup
        /// is resolved. Cancel and delete are disabled during activation, so the session cannot be
        /// removed halfway.
        /// </summary>
        private async Task ActivateNextQueuedSession(string userId, CancellationToken cancellationToken)
        {
            var nextSession = DocumentImportQueuedSessionsScreenViewModel.ImportSessionItems.FirstOrDefault(
                session => !session.IsActive && session.SessionState != DocumentImportSessionItemState.Completed);
            if (nextSession != null &&
                (!DocumentImportSessionOperationConfirmationPopupViewModel.IsPopupVisible ||
                 DocumentImportSessionOperationConfirmationPopupViewModel.SessionId != nextSession.ImportSessionId))
            {
                nextSession.IsCancelDeleteOperationEnabled = false;
                nextSession.SwitchToUploadInitializationState();
                await importSessionManager.ActivateSession(userId, nextSession.ImportSessionId, cancellationToken)
                    .ConfigureAwait(false);
                LoadProgressForImportSession(nextSession, cancellationToken);
                nextSession.IsCancelDeleteOperationEnabled = true;
                ScheduleImportSession();
                isSessionQueueBeingProcessed = true;
            }
            else
            {
                isSessionQueueBeingProcessed = false;
            }
        }

        /// <summary>
        /// Sessions that are already finalizing or completed are ignored. The state switch happens
        /// before the background work, so repeated requests are ignored. The queue moves on only if
        /// the manager confirms the cancellation.
        /// </summary>
        private void CancelQueuedSession(DocumentImportSessionItemViewModel sessionItem)
        {
            if (sessionItem.SessionState != DocumentImportSessionItemState.UploadFinalizing &&
                sessionItem.SessionState != DocumentImportSessionItemState.Completed)
            {
                sessionItem.SwitchToFinalizingState();
                var cancellationToken = GetCancellationToken();
                taskFactoryHelper.StartNew(() =>
                {
                    sessionQueueSemaphore.Wait(cancellationToken);
                    try
                    {
                        if (importSessionManager.CancelSessionUpload(
                            fileExplorerAdapter.GetCurrentUserId().Result).GetAwaiter().GetResult())
                        {
                            MoveToNextImportSession(sessionItem, cancellationToken).GetAwaiter().GetResult();
                        }
                    }
                    finally
                    {
                        sessionQueueSemaphore.Release();
                    }
                });
            }
        }

        /// <summary>
        /// Deletes the session in the manager and in the list, then restarts processing without
        /// waiting for it.
        /// </summary>
        private void DeleteQueuedSession(DocumentImportSessionItemViewModel sessionItem)
        {
            importSessionManager.DeleteSession(
                fileExplorerAdapter.GetCurrentUserId().Result, sessionItem.ImportSessionId);
            DocumentImportQueuedSessionsScreenViewModel.ImportSessionItems.Remove(sessionItem);
            StartSessionQueueProcessing().ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches progress for the session from the manager and applies it to the list item.
        /// </summary>
        private void LoadProgressForImportSession(DocumentImportSessionItemViewModel activeSession, CancellationToken cancellationToken)
        {
            var progressInfo = importSessionManager.GetImportSessionProgressInfo(
                fileExplorerAdapter.GetCurrentUserId().Result, activeSession.ImportSessionId, cancellationToken);
            activeSession.UpdateSessionProgress(progressInfo);
        }
        
        /// <summary>
        /// Both confirmation helpers use the same popup and differ only in the resource texts they
        /// pass; the actions receive the popup's session id.
        /// </summary>
        private void ShowCancelSessionConfirmation(Guid sessionId, Action<Guid> confirmAction, Action<Guid> rejectAction)
        {
            DocumentImportSessionOperationConfirmationPopupViewModel.ShowPopup(
                sessionId,
                Resources.CancelUploadPopupTitle, 
                Resources.CancelUploadConfirmationText, 
                Resources.GoBackButtonText,
                Resources.CancelUploadButtonText,
                confirmAction,
                rejectAction);
        }

        private void ShowDeleteSessionConfirmation(Guid sessionId, Action<Guid> confirmAction, Action<Guid> rejectAction)
        {
            DocumentImportSessionOperationConfirmationPopupViewModel.ShowPopup(
                sessionId,
                Resources.DeleteUploadPopupTitle, 
                Resources.DeleteUploadConfirmationText, 
                Resources.GoBackButtonText,
                Resources.DeleteUploadButtonText,
                confirmAction,
                rejectAction);
        }
    }
}

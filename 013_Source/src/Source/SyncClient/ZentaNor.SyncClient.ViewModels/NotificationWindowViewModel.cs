/*
 * Drives the sync client's activity window. The constructor wires synchronization-manager
 * observables, global event-stream messages and user commands into bindable properties, dialogs
 * and balloon notifications. Recently synced documents are loaded from the database on login and
 * kept current by update, unsync and link messages. Any change in their count or checked-in/out
 * content triggers a background folder-size scan. Home-page and recently accessed items are
 * fetched on a scheduler, and only the latest request's result is shown. Login, logout,
 * pause/resume and circuit-breaker messages open dialogs and gate which commands can run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Contexts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Exceptions;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Infrastructure.Messages;
using ZentaNor.SyncClient.Infrastructure.Models;
using ZentaNor.SyncClient.ViewModels.Enums;
using ZentaNor.SyncClient.Views;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;
using System.Data.Entity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;
using IInjectionContainer = ZentaNor.IoC.Interfaces.IInjectionContainer;
using AutoUpdateState = ZentaNor.Client.Common.Contracts.Enums.AutoUpdateState;

namespace ZentaNor.SyncClient.ViewModels
{
   /// <summary>
   /// Dialog view model for the window. It is disposable because it holds a repeating
   /// reminder-timer subscription while the circuit breaker is triggered.
   /// </summary>
   public class NotificationWindowViewModel : DialogReactiveObject, IDisposable
   {
      /// <summary>
      /// Collaborators are injected through the constructor and kept for the view model's lifetime;
      /// viewModelFactory is the only one this class builds itself.
      /// </summary>
      private readonly INdSyncClient ndSyncClient;
      private readonly INdSyncStorageProvider ndSyncStorageProvider;
      private readonly INdSyncProcessesHelper processesHelper;
      private readonly IDateTimeHelper dateTimeHelper;
      private readonly IPathHelper pathHelper;
      private readonly IUserAdapter userAdapter;
      private readonly IEnvironmentHelper environmentHelper;
      private readonly ISynchronizationManager synchronizationManager;
      private readonly IDialogFactory dialogFactory;
      private readonly IUnityContainer unityContainer;
      private readonly IExceptionLogger exceptionLogger;
      private readonly IEventStream globalEvents;
      private readonly INdSyncRootFolderHelper ndSyncRootFolderHelper;
      private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
      private readonly IAutoUpdateManager autoUpdateManager;
      private readonly INotificationProvider notificationProvider;
      private readonly IQuarantineFolderManager quarantineFolderManager;
      private readonly ICircuitBreakerSuspiciousActivitiesUploader circuitBreakerSuspiciousActivitiesUploader;
      private readonly INdLinkProvider ndLinkProvider;
      private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
      private readonly ViewModelFactory viewModelFactory;
      private readonly IActionLogger actionLogger;
      private readonly IAuthenticationAdapter customAuthenticationAdapter;
      private readonly IHostSettingsProvider hostSettingsProvider;
      private readonly IInjectionContainer injectionContainer;

      /// <summary>
      /// Shared backing list for the recently synced view. Its IsEmptyChanged, CountChanged and
      /// ItemChanged streams feed IsEmpty and the local-storage recalculation.
      /// </summary>
      private readonly RecentlySyncedDocumentsList recentlySyncedDocumentsList;
      /// <summary>
      /// The ToProperty helpers expose synchronization-manager streams as read-only properties that
      /// raise change notifications when the stream emits.
      /// </summary>
      private readonly ObservableAsPropertyHelper<bool> isInternetConnectionAbsent;
      private readonly ObservableAsPropertyHelper<bool> isSyncPaused;
      private readonly ObservableAsPropertyHelper<bool> isPullSyncInProgress;
      private readonly ObservableAsPropertyHelper<bool> isSyncInProgress;

      /// <summary>
      /// Parameterless trigger; its pipeline scans the root folder on the task pool and drops stale
      /// triggers.
      /// </summary>
      private readonly ReactiveCommand<object> calculateUsedLocalStorageCommand;

      /// <summary>
      /// Copied from pathHelper once in the constructor and not re-read afterwards.
      /// </summary>
      private readonly string ndSyncRootFolderPath;

      private bool isLocalChangesTracking;
      private bool isListEmpty;
      private bool isBusy;
      private bool listLoadedWithErrors;
      private bool isUserLoggedOut;
      private bool isCircuitBreakerTriggered;
      private long localStorageUsedBytes;
      private ActivityListDisplayedInformation displayedInformationType;
      /// <summary>
      /// Set only when loading home-page or recent items fails; RetryLatestCommandCommand
      /// re-executes it, and while it is null a retry does nothing.
      /// </summary>
      private ReactiveCommand<object> latestExecutedCommand;
      private bool isWindowDisplayed;
      private bool isNewVersionAvailable;
      /// <summary>
      /// Filled after the suspicious-activities upload succeeds and cleared when the circuit
      /// breaker resets; copied into the ransomware dialog each time it opens.
      /// </summary>
      private string suspiciousActivitiesDocumentLink;

      /// <summary>
      /// Used as both due time and period, so the first reminder arrives 12 hours after triggering,
      /// not immediately.
      /// </summary>
      private readonly TimeSpan circuitBreakerNotificationInterval = TimeSpan.FromHours(12);
      private IDisposable circuitBreakerNotificationDisposable;

      /// <summary>
      /// Written from the task-pool scan and from the list-change subscription, hence volatile. It
      /// starts true so the first window opening computes a size.
      /// </summary>
      private volatile bool shouldCalculateLocalStorageUsed = true;
      /// <summary>
      /// Assumed true until OnActivityListOpened or OpenNdSyncRootFolder checks the disk.
      /// </summary>
      private bool doesNdSyncRootFolderExist = true;

      public NotificationWindowViewModel(INdSyncClient ndSyncClient, INdSyncStorageProvider ndSyncStorageProvider, INdSyncProcessesHelper processesHelper,
         IExceptionLogger exceptionLogger, IDateTimeHelper dateTimeHelper, IPathHelper pathHelper, IUserAdapter userAdapter,
         IEnvironmentHelper environmentHelper, IEventStream globalEvents, ISynchronizationManager synchronizationManager, IDialogFactory dialogFactory,
         IUnityContainer unityContainer, INdSyncRootFolderHelper ndSyncRootFolderHelper, IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
         IAutoUpdateManager autoUpdateManager, INotificationProvider notificationProvider, IScheduler asyncSchedulerInstance, IQuarantineFolderManager quarantineFolderManager,
         ICircuitBreakerSuspiciousActivitiesUploader circuitBreakerSuspiciousActivitiesUploader, INdLinkProvider ndLinkProvider, IAuthenticationStorageAdapter authenticationStorageAdapter,
         IActionLogger actionLogger, IAuthenticationAdapter customAuthenticationAdapter, IHostSettingsProvider hostSettingsProvider, IInjectionContainer injectionContainer)
      {
         // Logs the window-init action before any subscription is wired.
         actionLogger.Log(ActionTextHelper.UserActionInitMainWindowMessage);

         this.ndSyncClient = ndSyncClient;
         this.ndSyncStorageProvider = ndSyncStorageProvider;
         this.processesHelper = processesHelper;
         this.dateTimeHelper = dateTimeHelper;
         this.pathHelper = pathHelper;
         this.userAdapter = userAdapter;
         this.environmentHelper = environmentHelper;
         this.synchronizationManager = synchronizationManager;
         this.dialogFactory = dialogFactory;
         this.exceptionLogger = exceptionLogger;
         this.unityContainer = unityContainer;
         this.globalEvents = globalEvents;
         this.ndSyncRootFolderHelper = ndSyncRootFolderHelper;
         this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
         this.autoUpdateManager = autoUpdateManager;
         this.notificationProvider = notificationProvider;
         this.quarantineFolderManager = quarantineFolderManager;
         this.circuitBreakerSuspiciousActivitiesUploader = circuitBreakerSuspiciousActivitiesUploader;
         this.ndLinkProvider = ndLinkProvider;
         this.authenticationStorageAdapter = authenticationStorageAdapter;
         this.actionLogger = actionLogger;
         this.customAuthenticationAdapter = customAuthenticationAdapter;
         this.hostSettingsProvider = hostSettingsProvider;
         this.injectionContainer = injectionContainer;

         viewModelFactory = new ViewModelFactory(unityContainer);

         ndSyncRootFolderPath = pathHelper.NdSyncRootFolderPath;
         recentlySyncedDocumentsList = new RecentlySyncedDocumentsList(50) { ChangeTrackingEnabled = true };

         // IsEmpty mirrors this list only while the recently synced view is shown; for other views
         // RepopulateGroupedItems sets it instead.
         recentlySyncedDocumentsList.IsEmptyChanged
            .Where(_ => IsRecentlySyncedDocumentsListShown)
            .SubscribeUISafe(isRecentlySyncedDocumentsListEmpty => IsEmpty = isRecentlySyncedDocumentsListEmpty, exceptionLogger);

         // Any add or remove, or a LastUpdatedTimeUtc change on a checked-in or checked-out
         // document, re-arms the flag and requests a new size scan.
         var sizeChangedFromSync = recentlySyncedDocumentsList.CountChanged;
         var modifiedContentFromSync = recentlySyncedDocumentsList.ItemChanged.Where(args => CheckIfContentModified(args.PropertyName, args.Sender));
         sizeChangedFromSync.Select(_ => true)
            .Merge(modifiedContentFromSync.Select(_ => true))
            .Subscribe(_ =>
            {
               // The flag must be set before Execute, or CheckIfUsedLocalStorageShouldBeCalculated
               // would filter the trigger out after a previous scan cleared it.
               shouldCalculateLocalStorageUsed = true;
               calculateUsedLocalStorageCommand.Execute(null);
            });

         // Starts with the recently synced view, grouped by date over the shared list.
         GroupedByCategoriesItemsViewModel = GetGroupedRecentlySyncedDocuments();

         calculateUsedLocalStorageCommand = ReactiveCommand.Create();
         // ObserveLatestOn keeps only the newest pending trigger. If three changes arrive during a
         // running scan, one more scan follows, not three. The result is set on the UI thread.
         calculateUsedLocalStorageCommand
            .ObserveLatestOn(TaskPoolScheduler.Default)
            .Where(_ => CheckIfUsedLocalStorageShouldBeCalculated())
            .Select(_ => CalculateLocalStorageUsed())
            .ObserveOnUI().Subscribe(localStorageUsed => LocalStorageUsedBytes = localStorageUsed);

         // Inserts or updates a list entry by envelope id.
         globalEvents.Of<RecentlySyncedDocumentUpdatedMessage>()
            .SubscribeUISafe(ProcessUpdatedRecentlySyncedDocument, exceptionLogger);

         // Updates only the IsLinked flag of an entry already in the list.
         globalEvents.Of<SyncedDocumentLinkedStatusChangedMessage>()
            .SubscribeUISafe(ProcessSyncedDocumentLinkStatusChange, exceptionLogger);

         // Removes the unsynced document from the list by its envelope id.
         globalEvents.Of<SyncedDocumentUnsyncedMessage>()
            .SubscribeUISafe(message => recentlySyncedDocumentsList.Delete(message.DocumentEnvelopeId), exceptionLogger);

         // Reloads the whole list from the database.
         globalEvents.Of<ReloadRecentlySyncedDocumentListMessage>()
            .SubscribeUISafe(_ => LoadRecentlySyncedDocumentsFromDb(), exceptionLogger);

         globalEvents.Of<AutoUpdateStatusMessage>()
            .SubscribeUISafe(message =>
            {
               // The badge shows only for NewVersionAvailable when the manager allows it; any
               // other state clears it.
               IsNewVersionAvailable = message.State == AutoUpdateState.NewVersionAvailable &&
                                       autoUpdateManager.ShowNewVersionAvailableNotification;

               // The balloon is independent of the badge and is raised only when the message asks
               // for it.
               if (message.ShowNotification)
               {
                  ShowAutoUpdateState(message);
               }
            }, exceptionLogger);

         // The same stream is subscribed twice: once on the UI thread to update the flag that
         // gates commands, and once below on the task pool for the timer, upload and dialog.
         var circuitBreakerState = globalEvents.Of<CircuitBreakerStateMessage>();
         circuitBreakerState
            .SubscribeUISafe(circuitBreakerState => { IsCircuitBreakerTriggered = circuitBreakerState.IsTriggered; }, exceptionLogger);

         // Handling runs on the task pool, and errors end up in the exception logger.
         circuitBreakerState
            .ObserveOn(TaskPoolScheduler.Default)
            .Subscribe(
               HandleCircuitBreakerStateChange,
               exception => { this.exceptionLogger.Log(exception); }
            );

         InstallNewVersionCommand = ReactiveCommand.Create()
            .OnExecuteCompletedSafe(_ => InstallNewVersion(), exceptionLogger);

         // Mirrors the manager's local-change tracking state on the UI thread.
         synchronizationManager.TrackingLocalChangesObservable
            .SubscribeUISafe(isTracking => IsLocalChangesTracking = isTracking, exceptionLogger);

         var isInternetConnectionActive = this
            .WhenAnyValue(vm => vm.IsInternetConnectionAbsent)
            .Select(isInternetConnectionAbsent => !isInternetConnectionAbsent);

         var isUserLoggedIn = this
            .WhenAnyValue(vm => vm.IsUserLoggedOut)
            .Select(isUserLoggedOut => !isUserLoggedOut);

         // True only while the internet is reachable and a user is logged in; pause, resume and
         // list-loading commands depend on it.
         var canExecuteSynchronizationDependedCommand = isInternetConnectionActive
            .CombineLatest(isUserLoggedIn, (internetAvailable, userIsLoggedIn) => internetAvailable && userIsLoggedIn);

         var isCircuitBreakerNotTriggered = this
            .WhenAnyValue(vm => vm.IsCircuitBreakerTriggered)
            .Select(isTriggered => !isTriggered);

         // Adds the condition that the circuit breaker is not triggered. For example, online and
         // logged in but triggered gives false.
         var canExecuteCircuitBreakerSynchronizationDependedCommand = canExecuteSynchronizationDependedCommand
            .CombineLatest(isCircuitBreakerNotTriggered, (internetAvailableAndUserIsLoggedIn, isCircuitBreakerNotTriggered) =>
               internetAvailableAndUserIsLoggedIn && isCircuitBreakerNotTriggered);

         // Re-runs whichever list load last failed, if any.
         RetryLatestCommandCommand = ReactiveCommand.Create().OnExecuteCompleted(_ => latestExecutedCommand?.Execute(null));

         OpenZentaNorCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => OpenZentaNor(), exceptionLogger);
         OpenNdSyncRootFolderCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => OpenNdSyncRootFolder(), exceptionLogger);
         // Gated only by the circuit breaker, not by connectivity or login; it asks the manager
         // for a full pull synchronization.
         SyncNowCommand = ReactiveCommand.Create(isCircuitBreakerNotTriggered).OnExecuteCompletedSafe(_ => StartPullSynchronization(false), exceptionLogger);
         // Pause is disabled while the circuit breaker is triggered, but Resume is not. Both run
         // on the task pool via Task.Factory.StartNew.
         PauseSyncCommand = ReactiveCommand.CreateAsyncTask(canExecuteCircuitBreakerSynchronizationDependedCommand, _ => Task.Factory.StartNew(PauseSynchronization));
         ResumeSyncCommand = ReactiveCommand.CreateAsyncTask(canExecuteSynchronizationDependedCommand, _ => Task.Factory.StartNew(ResumeSynchronization));

         // Async command failures surface on ThrownExceptions; subscribing here logs them instead
         // of leaving them to ReactiveUI's default exception handler.
         Observable.Merge(PauseSyncCommand.ThrownExceptions, ResumeSyncCommand.ThrownExceptions)
            .Subscribe(ex => this.exceptionLogger.Log(ex));

         ShowSettingsCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ShowSettingsDialog(), exceptionLogger);
         // Help and feedback links open only while online.
         GoToHelpCommand = ReactiveCommand.Create(isInternetConnectionActive).OnExecuteCompletedSafe(_ => processesHelper.StartProcess(ndLinkProvider.GetGoToHelpLink), exceptionLogger);
         GoToFeedbackCommand = ReactiveCommand.Create(isInternetConnectionActive).OnExecuteCompletedSafe(_ => processesHelper.StartProcess(ndLinkProvider.GetGoToFeedbackLink), exceptionLogger);
         ReportProblemCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ShowReportProblemDialog(), exceptionLogger);
         // The command parameter must be a bool; it is cast directly to decide whether the tour
         // shows the login window.
         ShowTourCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(showLoginWindow => ShowTourDialog((bool)showLoginWindow), exceptionLogger);
         AboutCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ShowAboutDialog(), exceptionLogger);

         LoginCommand = ReactiveCommand.Create();
         // The login flow is started by the command or by a ShowLoginMessage. Login runs through
         // Observable.Start, and a failed or cancelled login simply ends the sequence. Success
         // leads to a first-login check, then root-folder adjustment and manager notification.
         // Only first-time users continue to the UI-thread folder-selection dialog, which receives
         // true as its flag.
         Observable.Merge(LoginCommand, globalEvents.Of<ShowLoginMessage>())
            .Subscribe(_ => Observable.Start(Login)
               .Where(isLoginSuccessful => isLoginSuccessful)
               .Select(isLoginSuccessful => IsFirstLoginToNdSync())
               .Do(isFirstLoginToNdSync =>
               {
                  // Folders are adjusted before the manager is told of the login, so
                  // synchronization starts against adjusted roots.
                  ndSyncRootFolderHelper.AdjustRootFolders();

                  synchronizationManager.OnUserLogin();

                  // Returning users get an immediate full pull; first-time users choose items
                  // first.
                  if (!isFirstLoginToNdSync)
                  {
                     StartPullSynchronization(true);
                  }
               })
               .Where(isFirstLoginToNdSync => isFirstLoginToNdSync)
               .ObserveOnUI().Subscribe(
                  ShowSelectItemsToSynchronize,
                  exception =>
                  {
                     // Any failure in the chain, including IsFirstLoginToNdSync finding no user
                     // id, is logged and turned into a logout so the OnLogout cleanup runs.
                     exceptionLogger.Log(exception, true);
                     globalEvents.Push(new LogoutMessage());
                  }));

         LogoutCommand = ReactiveCommand.Create();
         // Logout needs OK in a confirmation box; Cancel ends the sequence and nothing is pushed.
         LogoutCommand
            .Select(_ => dialogFactory.ShowMessageBox(ZentaNor.SyncClient.Properties.Resources.LogOutConfirmMessage,
               ZentaNor.SyncClient.Properties.Resources.NdSyncMessageBoxCaption, MessageBoxButton.OKCancel,
               MessageBoxImage.Information))
            .Where(confirmationResult => confirmationResult == MessageBoxResult.OK)
            .SubscribeUISafe(_ => globalEvents.Push(new LogoutMessage()), exceptionLogger);

         // Handles every LogoutMessage, including those pushed by a failed login. OnLogout runs on
         // the pushing thread rather than being moved to the UI thread.
         globalEvents.Of<LogoutMessage>().SubscribeSafe(_ => OnLogout(), exceptionLogger);
         // Folder selection requires connectivity, a logged-in user and an untriggered circuit
         // breaker.
         SelectItemsToSynchronizeCommand = ReactiveCommand.Create(canExecuteCircuitBreakerSynchronizationDependedCommand)
            .OnExecuteCompletedSafe(_ => ShowSelectItemsToSynchronize(), exceptionLogger);

         ShowRansomwareDialogCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ShowRansomwareDialog(), exceptionLogger);

         ExitCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => Exit(), exceptionLogger);

         // CloseAction is supplied by the view; while it is null, closing does nothing.
         CloseDialogCommand = ReactiveCommand.Create().OnExecuteCompleted(_ => CloseAction?.Invoke());

         // Emits each time IsWindowDisplayed becomes true; false values are ignored.
         var isUserActivityListOpened = this.WhenAnyValue(vm => vm.IsWindowDisplayed).Where(isWindowOpened => isWindowOpened);

         isUserActivityListOpened.Subscribe(_ => OnActivityListOpened());

         // Can run only while a user is logged in. It switches the display type first, so IsEmpty
         // tracking from the list resumes, then rebuilds the groups from the shared list.
         ShowRecentlySyncedDocumentsCommand = ReactiveCommand.Create(isUserLoggedIn).OnExecuteCompleted(_ =>
         {
            DisplayedInformationType = ActivityListDisplayedInformation.RecentlySyncedDocuments;
            RepopulateGroupedItems(GetGroupedRecentlySyncedDocuments());
         });
         // Opens the quarantine folder path in the shell; there is no existence check here.
         ShowQuarantinedItemsCommand = ReactiveCommand.Create().OnExecuteCompleted(_ => OpenQuarantineFolder());

         // InvokeCommand respects CanExecute, so opening the window while logged out leaves the
         // current view unchanged.
         isUserActivityListOpened.InvokeCommand(ShowRecentlySyncedDocumentsCommand);

         isInternetConnectionAbsent = synchronizationManager.InternetConnectionAbsentObservable.ToProperty(this, vm => vm.IsInternetConnectionAbsent);

         // On login the list is reloaded from the database; on logout it keeps its contents, but
         // IsUserLoggedOut stops further storage scans.
         synchronizationManager.UserLoggedInObservable.SubscribeUISafe(isUserLoggedIn =>
         {
            IsUserLoggedOut = !isUserLoggedIn;

            if (isUserLoggedIn)
            {
               LoadRecentlySyncedDocumentsFromDb();
            }
         }, exceptionLogger);

         // Initial values come from the manager's current state, so the properties are valid
         // before the streams first emit.
         isSyncPaused = synchronizationManager.SyncPausedObservable.ToProperty(this, vm => vm.IsSyncPaused, synchronizationManager.IsSyncPaused);
         isPullSyncInProgress = synchronizationManager.PullSyncInProgressObservable.ToProperty(this, vm => vm.IsPullSyncInProgress, synchronizationManager.IsPullSyncInProgress);
         // True while either pull or push sync runs, e.g. pull false and push true gives true.
         // CombineLatest waits for both streams, so until then the value falls back to
         // IsPullSyncInProgress.
         isSyncInProgress = synchronizationManager.PullSyncInProgressObservable.CombineLatest(synchronizationManager.PushSyncInProgressObservable, (isPullSyncRunning, isPushSyncRunning) => isPullSyncRunning || isPushSyncRunning)
            .ToProperty(this, vm => vm.IsSyncInProgress, IsPullSyncInProgress);

         // Both list commands require connectivity and login; their executions feed the loader
         // below.
         ShowHomePageItemsCommand = ReactiveCommand.Create(canExecuteSynchronizationDependedCommand);
         ShowRecentDocumentsCommand = ReactiveCommand.Create(canExecuteSynchronizationDependedCommand);

         // Merges both triggers into one stream, true for the home page and false for recent
         // documents. Each request fetches on asyncSchedulerInstance. Catch turns a failure into a
         // result object so the outer stream survives. Switch discards an older request's result,
         // so clicking Home and then Recent quickly shows only the Recent items.
         var onItemsLoaded = Observable.Merge(asyncSchedulerInstance,
               ShowHomePageItemsCommand.Select(_ => true),
               ShowRecentDocumentsCommand.Select(_ => false))
            .Do(showHomePageItems =>
            {
               IsBusy = true;
               ListLoadedWithErrors = false;

               // The display type is switched immediately, before data arrives, so the view can
               // show the busy state for the new mode.
               DisplayedInformationType = showHomePageItems ? ActivityListDisplayedInformation.HomePageContent : ActivityListDisplayedInformation.RecentlyAccessedDocuments;
            })
            .Select(showHomePageItems => Observable.Start(() => new NdItemsGroupsResultInfo(showHomePageItems, showHomePageItems ? GetHomePageItems() : GetRecentDocuments()), asyncSchedulerInstance)
               .Catch((Exception ex) => Observable.Return(new NdItemsGroupsResultInfo(showHomePageItems, exception: ex))))
            .Switch();

         // Results are applied on the UI thread; IsBusy is cleared for success and failure alike.
         onItemsLoaded.SubscribeUISafe(result =>
         {
            IsBusy = false;

            if (result.ThrownException == null)
            {
               RepopulateGroupedItems(result.NdItemsGroups);
               return;
            }

            // A lost connection closes the window without flagging an error. Other failures are
            // logged, remembered for retry and flagged for the view.
            if (result.ThrownException is InternetConnectionException)
            {
               CloseDialogCommand.Execute(null);
            }
            else
            {
               exceptionLogger.Log(result.ThrownException, true);
               // Picks the command matching the failed mode so RetryLatestCommandCommand repeats
               // the same request.
               latestExecutedCommand = result.IsHomePageItemsShown ? ShowHomePageItemsCommand : ShowRecentDocumentsCommand;
               ListLoadedWithErrors = true;
            }
         }, exceptionLogger);
      }

      public ReactiveCommand<object> InstallNewVersionCommand { get; }

      public ReactiveCommand<object> ShowRecentlySyncedDocumentsCommand { get; }

      public ReactiveCommand<object> ShowHomePageItemsCommand { get; }

      public ReactiveCommand<object> ShowRecentDocumentsCommand { get; }

      public ReactiveCommand<object> RetryLatestCommandCommand { get; private set; }

      public ReactiveCommand<object> OpenZentaNorCommand { get; private set; }
      public ReactiveCommand<object> OpenNdSyncRootFolderCommand { get; private set; }
      public ReactiveCommand<object> SyncNowCommand { get; private set; }
      public ReactiveCommand<Unit> PauseSyncCommand { get; private set; }
      public ReactiveCommand<Unit> ResumeSyncCommand { get; private set; }
      public ReactiveCommand<object> ShowSettingsCommand { get; private set; }
      public ReactiveCommand<object> GoToHelpCommand { get; private set; }
      public ReactiveCommand<object> GoToFeedbackCommand { get; private set; }
      public ReactiveCommand<object> ReportProblemCommand { get; private set; }
      public ReactiveCommand<object> ShowTourCommand { get; private set; }
      public ReactiveCommand<object> AboutCommand { get; private set; }
      public ReactiveCommand<object> LoginCommand { get; }
      public ReactiveCommand<object> LogoutCommand { get; }
      public ReactiveCommand<object> ExitCommand { get; private set; }
      public ReactiveCommand<object> SelectItemsToSynchronizeCommand { get; set; }
      public ReactiveCommand<object> ShowRansomwareDialogCommand { get; set; }

      public ReactiveCommand<object> ShowQuarantinedItemsCommand { get; }

      /// <summary>
      /// RepopulateGroupedItems refills this same instance rather than replacing it, so the view's
      /// binding stays attached.
      /// </summary>
      public ReactiveList<NdItemsGroupViewModel> GroupedByCategoriesItemsViewModel { get; set; }

      /// <summary>
      /// IsRecentlySyncedDocumentsListShown is computed from this value, so its change is raised
      /// explicitly.
      /// </summary>
      public ActivityListDisplayedInformation DisplayedInformationType
      {
         get => displayedInformationType;
         set
         {
            this.RaiseAndSetIfChanged(ref displayedInformationType, value);
            this.RaisePropertyChanged(nameof(IsRecentlySyncedDocumentsListShown));
         }
      }

      public bool IsBusy
      {
         get => isBusy;
         private set => this.RaiseAndSetIfChanged(ref isBusy, value);
      }

      public bool IsEmpty
      {
         get => isListEmpty;
         private set => this.RaiseAndSetIfChanged(ref isListEmpty, value);
      }

      public bool IsRecentlySyncedDocumentsListShown => DisplayedInformationType == ActivityListDisplayedInformation.RecentlySyncedDocuments;

      public bool ListLoadedWithErrors
      {
         get => listLoadedWithErrors;
         private set => this.RaiseAndSetIfChanged(ref listLoadedWithErrors, value);
      }

      /// <summary>
      /// Updated when the window opens and when opening the folder finds it missing.
      /// </summary>
      public bool DoesNdSyncRootFolderExist
      {
         get => doesNdSyncRootFolderExist;
         private set => this.RaiseAndSetIfChanged(ref doesNdSyncRootFolderExist, value);
      }

      /// <summary>
      /// Folder size from the latest successful scan; a failed scan leaves the previous value.
      /// </summary>
      public long LocalStorageUsedBytes
      {
         get => localStorageUsedBytes;
         private set => this.RaiseAndSetIfChanged(ref localStorageUsedBytes, value);
      }

      public bool IsInternetConnectionAbsent => isInternetConnectionAbsent.Value;

      public bool IsUserLoggedOut
      {
         get => isUserLoggedOut;
         private set => this.RaiseAndSetIfChanged(ref isUserLoggedOut, value);
      }

      public bool IsNewVersionAvailable
      {
         get => isNewVersionAvailable;
         private set => this.RaiseAndSetIfChanged(ref isNewVersionAvailable, value);
      }

      public bool IsCircuitBreakerTriggered
      {
         get => isCircuitBreakerTriggered;
         private set => this.RaiseAndSetIfChanged(ref isCircuitBreakerTriggered, value);
      }

      public bool IsLocalChangesTracking
      {
         get => isLocalChangesTracking;
         private set => this.RaiseAndSetIfChanged(ref isLocalChangesTracking, value);
      }

      /// <summary>
      /// Set by the view. Becoming true runs the open handling, and the value must be true for any
      /// storage scan to run.
      /// </summary>
      public bool IsWindowDisplayed
      {
         get => isWindowDisplayed;
         set => this.RaiseAndSetIfChanged(ref isWindowDisplayed, value);
      }

      /// <summary>
      /// Checks the disk on every read, and this class raises no change notification for it.
      /// </summary>
      public bool IsQuarantineFolderCreatedAndNotEmpty => CheckIfQuarantineFolderIsCreatedAndNotEmpty();

      public bool IsPullSyncInProgress => isPullSyncInProgress.Value;

      public bool IsSyncInProgress => isSyncInProgress.Value;

      public bool IsSyncPaused => isSyncPaused.Value;

      public Action CloseAction { get; set; }

      /// <summary>
      /// Builds a new date-grouped wrapper over the shared list on each call.
      /// </summary>
      private ReactiveList<NdItemsGroupViewModel> GetGroupedRecentlySyncedDocuments()
      {
         return new GroupedByDateItemsViewModel(recentlySyncedDocumentsList, exceptionLogger, dateTimeHelper);
      }

      /// <summary>
      /// A first login means no SyncInfos row exists for the current user id. An empty or
      /// whitespace id throws, which the login pipeline turns into a logout.
      /// </summary>
      private bool IsFirstLoginToNdSync()
      {
         var currentlyLoggedInUserId = GetLoggedInUserId();

         if (string.IsNullOrWhiteSpace(currentlyLoggedInUserId))
         {
            throw new InvalidOperationException("Could not find currently logged in user id");
         }

         using (var context = ndSyncStorageProvider.GetNdSyncStorage())
         {
            return !context.SyncInfos.Any(userSyncInfo => userSyncInfo.UserId == currentlyLoggedInUserId);
         }
      }

      /// <summary>
      /// True when the user adapter yields a non-blank user id.
      /// </summary>
      private bool IsUserLoggedIn()
      {
         return !string.IsNullOrWhiteSpace(GetLoggedInUserId());
      }

      private string GetLoggedInUserId()
      {
         return userAdapter.GetCurrentUserId().ToResult();
      }

      /// <summary>
      /// Clears any previous load error, checks folder existence off the UI thread, then applies
      /// the result and requests a storage scan. The scan still passes through
      /// CheckIfUsedLocalStorageShouldBeCalculated.
      /// </summary>
      private void OnActivityListOpened()
      {
         ListLoadedWithErrors = false;

         Observable.Start(() => pathHelper.DirectoryExists(ndSyncRootFolderPath))
            .ObserveOnUI()
            .Subscribe(doesNdSyncFolderExist =>
            {
               DoesNdSyncRootFolderExist = doesNdSyncFolderExist;

               calculateUsedLocalStorageCommand.Execute(null);
            });
      }

      /// <summary>
      /// Fetches off the UI thread and replaces the list contents on the UI thread. Clear raises
      /// its own notifications, which also triggers a storage recalculation. The bulk add inside
      /// SuppressChangeNotifications is reported as one reset instead of one event per item.
      /// </summary>
      private void LoadRecentlySyncedDocumentsFromDb()
      {
         IsBusy = true;

         Observable
            .Start(() => recentlySyncedDocumentsAdapter.GetRecentlySyncedDocuments())
            .SubscribeUISafe(userRecentlySyncedDocuments =>
            {
               recentlySyncedDocumentsList.Clear();

               var recentlySyncedDocuments = userRecentlySyncedDocuments.Select(CreateRecentlySyncedDocumentViewModel);
               using (recentlySyncedDocumentsList.SuppressChangeNotifications())
               {
                  recentlySyncedDocumentsList.AddRange(recentlySyncedDocuments);
               }

               IsBusy = false;
            }, exceptionLogger);
      }

      /// <summary>
      /// Each entry gets a freshly resolved view model initialized from the stored record.
      /// </summary>
      private RecentlySyncedDocumentViewModel CreateRecentlySyncedDocumentViewModel(RecentlySyncedDocument recentlySyncedDocument)
      {
         return unityContainer.Resolve<RecentlySyncedDocumentViewModel>()
            .Initialize(recentlySyncedDocument);
      }

      /// <summary>
      /// Works as an upsert keyed by envelope id: an unknown document is appended, a known one is
      /// updated in place.
      /// </summary>
      private void ProcessUpdatedRecentlySyncedDocument(RecentlySyncedDocumentUpdatedMessage recentlySyncedDocumentUpdatedMessage)
      {
         var updatedRecentlySyncedDocument = recentlySyncedDocumentUpdatedMessage.UpdatedRecentlySyncedDocument;
         var recentlySyncedDocumentViewModel = GetRecentlySyncedDocumentFromList(updatedRecentlySyncedDocument.EnvelopeId);

         if (recentlySyncedDocumentViewModel == null)
         {
            recentlySyncedDocumentsList.Add(CreateRecentlySyncedDocumentViewModel(updatedRecentlySyncedDocument));
            return;
         }

         recentlySyncedDocumentViewModel.Update(updatedRecentlySyncedDocument);
      }

      /// <summary>
      /// Returns the first entry with a matching EnvelopeId; the as-cast yields null for items of
      /// any other view-model type.
      /// </summary>
      private RecentlySyncedDocumentViewModel GetRecentlySyncedDocumentFromList(string recentlySyncedDocumentId)
      {
         return recentlySyncedDocumentsList.FirstOrDefault(recentlySyncedDocument =>
            recentlySyncedDocument.EnvelopeId == recentlySyncedDocumentId) as RecentlySyncedDocumentViewModel;
      }

      /// <summary>
      /// Messages for documents not in the list are ignored.
      /// </summary>
      private void ProcessSyncedDocumentLinkStatusChange(SyncedDocumentLinkedStatusChangedMessage documentLinkedStatusChangedMessage)
      {
         GetRecentlySyncedDocumentFromList(documentLinkedStatusChangedMessage.DocumentEnvelopeId)
            ?.NullCheck(recentlySyncedDocument => recentlySyncedDocument.IsLinked = documentLinkedStatusChangedMessage.IsLinked);
      }

      /// <summary>
      /// IsEmpty is computed before clearing. An empty sequence of groups counts as empty, because
      /// All is true for no elements.
      /// </summary>
      private void RepopulateGroupedItems(IEnumerable<NdItemsGroupViewModel> newGroupedItems)
      {
         IsEmpty = newGroupedItems.All(group => group.IsEmpty);
         GroupedByCategoriesItemsViewModel.Clear();

         foreach (var itemsGroup in newGroupedItems)
         {
            GroupedByCategoriesItemsViewModel.Add(itemsGroup);
         }
      }

      /// <summary>
      /// Delegates to the manager's full pull synchronization.
      /// </summary>
      private void StartPullSynchronization(bool isFirstPullSynchronization)
      {
         synchronizationManager.RunFullPullSynchronization();
      }

      private void PauseSynchronization()
      {
         actionLogger.Log(ActionTextHelper.UserActionPauseSynchronizationMessage);
         synchronizationManager.Pause();
      }

      private void ResumeSynchronization()
      {
         actionLogger.Log(ActionTextHelper.UserActionResumeSynchronizationMessage);
         synchronizationManager.Resume();
      }

      /// <summary>
      /// Counts as a content change only when LastUpdatedTimeUtc changed on a recently synced
      /// document that is checked in or out. For example, a LastUpdatedTimeUtc change on a
      /// CheckedOut document returns true, while any other property returns false.
      /// </summary>
      private bool CheckIfContentModified(string updatedPropertyName, NdItemViewModelBase ndItemViewModel)
      {
         if (!updatedPropertyName.Equals(nameof(RecentlySyncedDocumentViewModel.LastUpdatedTimeUtc)) ||
             ndItemViewModel is not RecentlySyncedDocumentViewModel docViewModel)
            return false;

         var documentStatus = docViewModel.DocumentStatus;
         return documentStatus is RecentlySyncedDocumentStatus.CheckedIn or RecentlySyncedDocumentStatus.CheckedOut;
      }

      /// <summary>
      /// All four conditions must hold. If the window is hidden, the flag stays set, so the next
      /// opening performs the pending scan.
      /// </summary>
      private bool CheckIfUsedLocalStorageShouldBeCalculated() =>
         shouldCalculateLocalStorageUsed && DoesNdSyncRootFolderExist && !IsUserLoggedOut && IsWindowDisplayed;

      /// <summary>
      /// The flag is cleared before scanning, so a change during the scan re-arms it and causes
      /// another run. On failure the flag is restored and the previous value returned, so the
      /// displayed size does not change.
      /// </summary>
      private long CalculateLocalStorageUsed()
      {
         try
         {
            shouldCalculateLocalStorageUsed = false;
            return environmentHelper.GetFolderSize(ndSyncRootFolderPath);
         }
         catch (Exception ex)
         {
            shouldCalculateLocalStorageUsed = true;
            exceptionLogger.Log(ex, true);
            return LocalStorageUsedBytes;
         }
      }

      /// <summary>
      /// ToResultOrException throws on a failed request, and the loader's Catch turns that into an
      /// error result. Linked sync items are passed in so the groups can reflect them.
      /// </summary>
      private ReactiveList<NdItemsGroupViewModel> GetHomePageItems()
      {
         var homePageInformation = ndSyncClient.GetUserHomePage(documentTypeFilter: null).ToResultOrException();
         var userLinkedSyncItems = GetUserLinkedSyncItems();

         return new GroupedByCategoryItemsViewModel(homePageInformation, userLinkedSyncItems, viewModelFactory);
      }

      /// <summary>
      /// Without a current user id the list is empty. Rows are read untracked and materialized
      /// before the context is disposed.
      /// </summary>
      private List<SyncItem> GetUserLinkedSyncItems()
      {
         var currentUserIdRequest = userAdapter.GetCurrentUserId();

         if (!currentUserIdRequest.HasResult)
            return new List<SyncItem>();

         using (var context = ndSyncStorageProvider.GetNdSyncStorage())
         {
            return context.SyncItems.Where(i => i.UserId == currentUserIdRequest.Result && i.IsLinked).AsNoTracking().ToList();
         }
      }

      /// <summary>
      /// A null Results collection yields an empty date-grouped view instead of failing.
      /// </summary>
      private ReactiveList<NdItemsGroupViewModel> GetRecentDocuments()
      {
         var recentDocumentsStats = ndSyncClient.GetUserRecentlyAccessedDocuments(documentTypeFilter: null).ToResultOrException();
         var userLinkedSyncItems = GetUserLinkedSyncItems();

         var recentDocumentsViewModels = recentDocumentsStats.Results?
            .Select(docStat => viewModelFactory.CreateNdItemViewModel(docStat, userLinkedSyncItems));

         return new GroupedByDateItemsViewModel(recentDocumentsViewModels ?? Enumerable.Empty<NdItemViewModelBase>(), exceptionLogger, dateTimeHelper);
      }

      /// <summary>
      /// The recently accessed view opens the recent-documents link; every other view opens the
      /// main link.
      /// </summary>
      private void OpenZentaNor()
      {
         actionLogger.Log(ActionTextHelper.UserActionOpenZentaNorMessage);

         var openInBrowserUrl = DisplayedInformationType == ActivityListDisplayedInformation.RecentlyAccessedDocuments ? ndLinkProvider.GetRecentDocumentsLink() : ndLinkProvider.GetZentaNorLink();
         processesHelper.StartProcess(openInBrowserUrl);
      }

      /// <summary>
      /// If the folder is missing, the flag is updated for the view and nothing is launched.
      /// </summary>
      private void OpenNdSyncRootFolder()
      {
         actionLogger.Log(ActionTextHelper.UserActionOpenNdSyncRootFolderMessage);

         if (!pathHelper.DirectoryExists(ndSyncRootFolderPath))
         {
            DoesNdSyncRootFolderExist = false;
            return;
         }

         processesHelper.StartProcess(ndSyncRootFolderPath);
      }

      /// <summary>
      /// The settings view model is resolved fresh from the container for each opening.
      /// </summary>
      private void ShowSettingsDialog()
      {
         actionLogger.Log(ActionTextHelper.UserActionShowSettingsDialogMessage);

         var settingsViewModel = unityContainer.Resolve<SettingsViewModel>();

         dialogFactory.ShowDialog<Views.SettingsWindow>(settingsViewModel);
      }

      private void ShowReportProblemDialog()
      {
         actionLogger.Log(ActionTextHelper.UserActionShowReportProblemDialogMessage);

         var reportProblemViewModel = unityContainer.Resolve<SyncReportProblemViewModel>();

         dialogFactory.ShowDialog<Views.SyncReportProblemWindow>(reportProblemViewModel);
      }

      /// <summary>
      /// The login-window choice comes from ShowTourCommand's bool parameter.
      /// </summary>
      private void ShowTourDialog(bool showLoginWindow)
      {
         actionLogger.Log(ActionTextHelper.UserActionShowTourDialogMessage);

         var tourViewModel = unityContainer.Resolve<TourViewModel>();
         tourViewModel.ShowLoginWindow = showLoginWindow;

         dialogFactory.ShowDialog<Views.TourView>(tourViewModel);
      }

      private void ShowAboutDialog()
      {
         actionLogger.Log(ActionTextHelper.UserActionShowAboutDialogMessage);

         var aboutViewModel = unityContainer.Resolve<AboutViewModel>();

         dialogFactory.ShowDialog<Views.AboutWindow>(aboutViewModel);
      }

      /// <summary>
      /// The process proxy is configured before the login dialog appears. Success requires a true
      /// dialog result and a user id afterwards; a null result counts as false.
      /// </summary>
      private bool Login()
      {
         actionLogger.Log(ActionTextHelper.UserActionLoginMessage);

         ProxyHelper.SetProxyForProcess(injectionContainer);

         var loginFormViewModel = unityContainer.Resolve<DefaultBrowserLoginFormViewModel>();

         var dialogValue = dialogFactory.ShowDialog<Views.DefaultBrowserLoginForm>(loginFormViewModel);

         return dialogValue.GetValueOrDefault() && IsUserLoggedIn();
      }

      /// <summary>
      /// Revokes the tokens using the current host settings, then clears stored tokens and user
      /// data, then notifies the manager, in that order.
      /// </summary>
      private void OnLogout()
      {
         actionLogger.Log(ActionTextHelper.UserActionLogoutMessage);

         var hostSettings = hostSettingsProvider.GetCurrentSettings();
         customAuthenticationAdapter.TryRevokeAccessAndRefreshToken(hostSettings.ClientId, hostSettings.ClientSecret, hostSettings.Name);
         authenticationStorageAdapter.SaveTokens(null, string.Empty);
         userAdapter.SaveCurrentUserData(null);
         synchronizationManager.OnUserLogout();
      }

      /// <summary>
      /// Defaults to false for the menu command; the login pipeline passes true for first-time
      /// users.
      /// </summary>
      private void ShowSelectItemsToSynchronize(bool isFirstLoginToNdSync = false)
      {
         actionLogger.Log(ActionTextHelper.UserActionShowSelectItemsToSynchronizeMessage);

         var selectFoldersViewModel = unityContainer.Resolve<SelectFoldersViewModel>();
         selectFoldersViewModel.IsFirstLoginToNdSync = isFirstLoginToNdSync;

         dialogFactory.ShowDialog<SelectFolders>(selectFoldersViewModel);
      }

      /// <summary>
      /// The circuit-breaker path passes its own view model; otherwise one is resolved. The link is
      /// null until the upload finishes.
      /// </summary>
      private void ShowRansomwareDialog(RansomwareDialogViewModel ransomwareDialogViewModel = null)
      {
         actionLogger.Log(ActionTextHelper.UserActionShowRansomwareDialogMessage);

         var viewModel = ransomwareDialogViewModel ?? unityContainer.Resolve<RansomwareDialogViewModel>();
         viewModel.SuspiciousActivitiesDocumentLink = suspiciousActivitiesDocumentLink;

         dialogFactory.ShowDialog<RansomwareDialog>(viewModel);
      }

      /// <summary>
      /// Synchronization is stopped before the application shuts down.
      /// </summary>
      private void Exit()
      {
         actionLogger.Log(ActionTextHelper.UserActionExitMessage);
         synchronizationManager.Stop();
         Application.Current.Shutdown();
      }

      /// <summary>
      /// Only two states raise a balloon. NewVersionAvailable also requires the manager setting and
      /// a logged-in user; Downloading always shows one, and other states show nothing.
      /// </summary>
      private void ShowAutoUpdateState(AutoUpdateStatusMessage message)
      {
         bool showNotification = false;
         string notificationText = string.Empty;

         switch (message.State)
         {
            case AutoUpdateState.NewVersionAvailable:
               notificationText = Resources.NewVersionOfNdSyncIsAvailableCaption;
               showNotification = autoUpdateManager.ShowNewVersionAvailableNotification && IsUserLoggedIn();
               break;

            case AutoUpdateState.Downloading:
               notificationText = Resources.AutoUpdateDownloadingTitle;
               showNotification = true;
               break;
         }

         if (showNotification)
         {
            notificationProvider.ShowInfoBalloonMessage(Resources.NdSyncCaption, notificationText);
         }
      }

      /// <summary>
      /// Download and install start only after the user confirms with OK.
      /// </summary>
      private void InstallNewVersion()
      {
         actionLogger.Log(ActionTextHelper.UserActionInstallNewVersionMessage);

         var result = dialogFactory.ShowMessageBox(Resources.InstallNewVersionConfirmation, Resources.NdSyncCaption, MessageBoxButton.OKCancel, MessageBoxImage.Question);
         if (result == MessageBoxResult.OK)
         {
            autoUpdateManager.StartDownloadAndInstall();
         }
      }

      /// <summary>
      /// When triggered, it starts the 12-hour reminder and resolves the dialog view model. It
      /// uploads the activities only when the criteria were met and there is something to upload,
      /// then shows the dialog. Any other message clears the link and stops the reminder.
      /// </summary>
      private void HandleCircuitBreakerStateChange(CircuitBreakerStateMessage circuitBreakerStateMessage)
      {
         if (circuitBreakerStateMessage.IsTriggered)
         {
            circuitBreakerNotificationDisposable = Observable.Timer(circuitBreakerNotificationInterval, circuitBreakerNotificationInterval)
               .SubscribeSafe(_ => ShowSuspiciousActivityDetectedNotification(), exceptionLogger);

            var ransomwareDialogViewModel = unityContainer.Resolve<RansomwareDialogViewModel>();

            if (circuitBreakerStateMessage.StateChangeReason == CircuitBreakerStateChangeReason.CircuitBreakerCriteriaHaveBeenMet &&
                ransomwareDialogViewModel.SuspiciousActivities.Any())
            {
               UploadDocumentWithSuspiciousActivities(ransomwareDialogViewModel.SuspiciousActivities);
            }

            ShowRansomwareDialog(ransomwareDialogViewModel);

            return;
         }

         suspiciousActivitiesDocumentLink = null;
         circuitBreakerNotificationDisposable?.Dispose();
         circuitBreakerNotificationDisposable = null;
      }

      private void ShowSuspiciousActivityDetectedNotification()
      {
         notificationProvider.ShowInfoBalloonMessage(
            Resources.SuspiciousActivityDetectedCaption,
            Resources.SuspiciousActivityDetectedMessage);
      }

      /// <summary>
      /// Uploads off the calling thread. A result without a value is dropped silently, and
      /// exceptions are logged.
      /// </summary>
      private void UploadDocumentWithSuspiciousActivities(SuspiciousActivityReactiveList suspiciousActivities)
      {
         Observable.Start(() => circuitBreakerSuspiciousActivitiesUploader.UploadSuspiciousActivitiesDocument(suspiciousActivities))
            .Where(uploadRequestResult => uploadRequestResult.HasResult)
            .Select(uploadRequestResult => uploadRequestResult.Result)
            .Subscribe(SetSuspiciousActivitiesDocumentLink, ex => exceptionLogger.Log(ex));
      }

      /// <summary>
      /// Builds the item link from the uploaded document's id and broadcasts it so other listeners
      /// can pick it up.
      /// </summary>
      private void SetSuspiciousActivitiesDocumentLink(NdDocumentInformation suspiciousActivitiesDocumentInfo)
      {
         suspiciousActivitiesDocumentLink = ndLinkProvider.GetItemLink(suspiciousActivitiesDocumentInfo.DocInfo.Id);
         globalEvents.Push(new SuspiciousActivityCsvFileLoadedMessage(suspiciousActivitiesDocumentLink));
      }

      /// <summary>
      /// True only when the quarantine folder exists and contains something.
      /// </summary>
      private bool CheckIfQuarantineFolderIsCreatedAndNotEmpty()
      {
         return quarantineFolderManager.CheckIfFolderExists() &&
                !environmentHelper.IsDirectoryEmpty(quarantineFolderManager.QuarantineFolderFullPath);
      }

      private void OpenQuarantineFolder()
      {
         actionLogger.Log(ActionTextHelper.UserActionOpenQuarantineFolderMessage);
         processesHelper.StartProcess(quarantineFolderManager.QuarantineFolderFullPath);
      }

      /// <summary>
      /// Stops the circuit-breaker reminder timer if one is running.
      /// </summary>
      public void Dispose()
      {
         circuitBreakerNotificationDisposable?.Dispose();
      }

      /// <summary>
      /// Carries either the loaded groups or the exception from one list request, together with the
      /// requested mode so a failure can pick the right retry command.
      /// </summary>
      private class NdItemsGroupsResultInfo
      {
         public NdItemsGroupsResultInfo(bool isHomePageItemsShown, ReactiveList<NdItemsGroupViewModel> ndItemsGroup = null, Exception exception = null)
         {
            IsHomePageItemsShown = isHomePageItemsShown;
            NdItemsGroups = ndItemsGroup;
            ThrownException = exception;
         }

         public bool IsHomePageItemsShown { get; private set; }
         public ReactiveList<NdItemsGroupViewModel> NdItemsGroups { get; private set; }
         public Exception ThrownException { get; private set; }
      }
   }
}

/*
 * Shows the logged-in user's suspicious file activities and pending circuit-breaker activities in
 * a dialog, and lets the user approve or quarantine the checked items, export both lists to a CSV
 * file, or resume syncing. The constructor loads both lists from storage once. It then keeps them
 * current by subscribing to global event-stream messages that add, update or remove rows, matched
 * by id. Checkbox changes on the circuit-breaker rows feed both the "all checked" flag and one
 * shared enabled state for the approve and quarantine commands. Closing the dialog shows an
 * informational message once, unless resuming sync has already cleared that flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Infrastructure.Models;
using ZentaNor.SyncClient.Properties;
using ZentaNor.SyncClient.ViewModels.Factories;
using ZentaNor.SyncClient.Views;
using ReactiveUI;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.ViewModels
{
    /// <summary>
    /// Derives from DialogReactiveObject, which supplies the CloseDialogCommand that ResumeSyncing
    /// executes.
    /// </summary>
    public class RansomwareDialogViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Combined with the My Documents folder in GetCsvFileFullPath, so every export targets the
        /// same file path.
        /// </summary>
        private const string CsvFileName = "ndSyncSuspiciousActivities.csv";

        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IUserAdapter userAdapter;
        private readonly ISuspiciousActivitiesAdapter suspiciousActivitiesAdapter;
        private readonly ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter;
        private readonly ICircuitBreakerViewModelFactory circuitBreakerViewModelFactory;
        private readonly IDialogFactory dialogFactory;
        private readonly IEventStream globalEvents;
        private readonly ICircuitBreakerResolver circuitBreakerResolver;
        private readonly ISynchronizationManager synchronizationManager;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IQuarantineFolderManager quarantineFolderManager;
        private readonly IFileSystemOperationHelper fileSystemOperationHelper;
        private readonly INdSyncProcessesHelper processesHelper;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IActionLogger actionLogger;

        /// <summary>
        /// Starts true so the first close shows the message. It is cleared once the message has
        /// been shown, or when ResumeSyncing closes the dialog itself, so the message appears at
        /// most once per instance.
        /// </summary>
        private bool shouldShowCloseMessage = true;
        /// <summary>
        /// Backing field for IsAllCircuitBreakerActivitiesChecked, recomputed whenever a row's
        /// IsChecked changes or a row is added or removed.
        /// </summary>
        private bool isAllCircuitBreakerActivitiesChecked;
        /// <summary>
        /// Stays null until a SuspiciousActivityCsvFileLoadedMessage arrives;
        /// OpenSuspiciousActivityCsvFileOnWeb starts a process with whatever value it holds.
        /// </summary>
        private string suspiciousActivitiesCsvFileLink;

        public RansomwareDialogViewModel(INdSyncStorageProvider ndSyncStorageProvider,
                                         IUserAdapter userAdapter,
                                         ISuspiciousActivitiesAdapter suspiciousActivitiesAdapter,
                                         ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter,
                                         ICircuitBreakerViewModelFactory circuitBreakerViewModelFactory,
                                         IDialogFactory dialogFactory,
                                         IEventStream globalEvents,
                                         ICircuitBreakerResolver circuitBreakerResolver,
                                         ISynchronizationManager synchronizationManager,
                                         IExceptionLogger exceptionLogger,
                                         IQuarantineFolderManager quarantineFolderManager,
                                         IFileSystemOperationHelper fileSystemOperationHelper,
                                         INdSyncProcessesHelper processesHelper,
                                         IEnvironmentHelper environmentHelper,
                                         IActionLogger actionLogger)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.userAdapter = userAdapter;
            this.suspiciousActivitiesAdapter = suspiciousActivitiesAdapter;
            this.circuitBreakerActivitiesAdapter = circuitBreakerActivitiesAdapter;
            this.circuitBreakerViewModelFactory = circuitBreakerViewModelFactory;
            this.dialogFactory = dialogFactory;
            this.globalEvents = globalEvents;
            this.circuitBreakerResolver = circuitBreakerResolver;
            this.synchronizationManager = synchronizationManager;
            this.exceptionLogger = exceptionLogger;
            this.quarantineFolderManager = quarantineFolderManager;
            this.fileSystemOperationHelper = fileSystemOperationHelper;
            this.processesHelper = processesHelper;
            this.environmentHelper = environmentHelper;
            this.actionLogger = actionLogger;

            // Scheduler.Immediate makes the command deliver its completion on the calling thread
            // at once, so the close message is handled within the closing call itself.
            ViewClosingCommand = ReactiveCommand.Create(null, Scheduler.Immediate).OnExecuteCompletedSafe(_ =>
            {
                ShowCloseMessageIfNeeded();
            }, exceptionLogger);

            WriteToCsvCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
            {
                WriteToCsv();
            }, exceptionLogger);

            // The command parameter must be a bool: SelectAllActivities and the stream at 119 both
            // cast it directly, so any other value throws InvalidCastException.
            SelectAllActivitiesCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(SelectAllActivities, exceptionLogger);

            // Both lists are read synchronously here, each opening its own storage instance. After
            // construction, rows change only through the global messages subscribed below.
            SuspiciousActivities = new SuspiciousActivityReactiveList(GetUserSuspiciousActivities());
            // Change tracking is switched on so that ItemChanged reports property changes of
            // individual rows, which the IsChecked filter below depends on.
            CircuitBreakerActivities = new CircuitBreakerActivityReactiveList(GetUserCircuitBreakerActivities())
            {
                ChangeTrackingEnabled = true
            };

            IObservable<CircuitBreakerActivityViewModel> itemsChanged = Observable.Merge(CircuitBreakerActivities.ItemsAdded,
                                                                                         CircuitBreakerActivities.ItemsRemoved);

            IObservable<CircuitBreakerActivityViewModel> isCheckedPropertyChanged = CircuitBreakerActivities.ItemChanged
                                                                                                             .Where(eventArgs =>
                                                                                                                 eventArgs.PropertyName.Equals(nameof(CircuitBreakerActivityViewModel.IsChecked)))
                                                                                                             .Select(eventArgs => eventArgs.Sender);

            Observable.Merge(isCheckedPropertyChanged, itemsChanged)
                      .SubscribeUISafe(_ =>
                      {
                          // Distinct reduces the checked states to {true}, {false} or
                          // {true,false}. DefaultIfEmpty turns an empty list into {false}, and All
                          // is true only for {true}. Example: [true, true] gives true, [true,
                          // false] gives false, and an empty list gives false.
                          IsAllCircuitBreakerActivitiesChecked = CircuitBreakerActivities.Select(c => c.IsChecked).Distinct().DefaultIfEmpty().All(isChecked => isChecked);
                      }, exceptionLogger);

            // StartWith supplies the current emptiness, so ResumeSyncingCommand has a correct
            // enabled state before the list first changes. Resume is enabled only while no
            // circuit-breaker activities remain.
            IObservable<bool> isCircuitBreakerActivitiesEmpty = CircuitBreakerActivities.IsEmptyChanged.StartWith(CircuitBreakerActivities.IsEmpty);
            // Each execution of SelectAllActivitiesCommand emits its parameter, i.e. the state the
            // select-all checkbox was set to.
            IObservable<bool> isAllActivitiesChecked =
                SelectAllActivitiesCommand.Select(checkedState => (bool) checkedState);

            IObservable<CircuitBreakerActivityModifiedMessage<CircuitBreakerActivity>> circuitBreakerActivityModifiedMessages =
                globalEvents.Of<CircuitBreakerActivityModifiedMessage<CircuitBreakerActivity>>();

            // Removal messages drop the row with the matching id. Non-removal messages, handled at
            // 130, refresh an existing row or insert a new one.
            circuitBreakerActivityModifiedMessages
                .Where(message => message.IsRemoved)
                .Select(message => message.UpdatedCircuitBreakerActivity)
                .SubscribeUISafe(ProcessCircuitBreakerActivityRemoval, exceptionLogger);

            circuitBreakerActivityModifiedMessages
                .Where(message => !message.IsRemoved)
                .Select(message => message.UpdatedCircuitBreakerActivity)
                .SubscribeUISafe(ProcessCircuitBreakerActivityUpdate, exceptionLogger);

            // For suspicious activities only updates are handled. Removal messages are filtered
            // out, and an update for an unknown id is ignored by ProcessSuspiciousActivityUpdate.
            globalEvents.Of<CircuitBreakerActivityModifiedMessage<CircuitBreakerSuspiciousActivity>>()
                        .Where(suspiciousActivityModifiedMessage => !suspiciousActivityModifiedMessage.IsRemoved)
                        .SubscribeUISafe(suspiciousActivityModifiedMessage =>
                        {
                            CircuitBreakerSuspiciousActivity suspiciousActivity = suspiciousActivityModifiedMessage.UpdatedCircuitBreakerActivity;
                            ProcessSuspiciousActivityUpdate(suspiciousActivity);
                        }, exceptionLogger);

            globalEvents.Of<SuspiciousActivityCsvFileLoadedMessage>()
                        .SubscribeUISafe(fileLoadedMessage =>
                        {
                            SuspiciousActivitiesDocumentLink = fileLoadedMessage.SuspiciousActivityCsvFileLink;
                        }, this.exceptionLogger);

            // Per-row IsChecked changes and removals recompute "any row checked". A select-all
            // execution supplies its state directly, true only when selecting and the list is
            // non-empty, because rows are toggled under SuppressChangeNotifications. Example:
            // checking one of three rows enables the commands; select-all with false disables
            // them. StartWith(false) keeps both commands disabled until the first signal.
            IObservable<bool> isApproveSelectedCommandEnabled = Observable.Merge(Observable.Merge(isCheckedPropertyChanged, CircuitBreakerActivities.ItemsRemoved)
                                                                                           .Select(_ => CircuitBreakerActivities.Any(c => c.IsChecked)),
                                                                                 isAllActivitiesChecked.Select(allSelected => allSelected && !CircuitBreakerActivities.IsEmpty))
                                                                          .StartWith(false);

            // The same enabled stream is used for QuarantineSelectedCommand at 168, so the approve
            // and quarantine buttons always enable and disable together.
            ApproveSelectedCommand = ReactiveCommand.Create(isApproveSelectedCommandEnabled);
            // Each execution first shows an OK/Cancel confirmation box. Only an OK result reaches
            // ApproveSelectedChanges; Cancel drops the execution.
            ApproveSelectedCommand
                .Select(_ => ShowApproveSelectedChangesConfirmation())
                .Where(confirmationResult => confirmationResult == MessageBoxResult.OK)
                .SubscribeSafe(_ =>
                {
                    ApproveSelectedChanges();
                }, exceptionLogger);

            // Can run only once the circuit-breaker list is empty, i.e. every activity has been
            // approved, quarantined or removed by a message.
            ResumeSyncingCommand = ReactiveCommand.Create(isCircuitBreakerActivitiesEmpty).OnExecuteCompletedSafe(_ =>
            {
                ResumeSyncing();
            }, exceptionLogger);

            QuarantineSelectedCommand = ReactiveCommand.Create(isApproveSelectedCommandEnabled);
            QuarantineSelectedCommand
                .Select(_ => ShowQuarantineSelectedChangesConfirmation())
                .Where(confirmationResult => confirmationResult == MessageBoxResult.OK)
                .SubscribeSafe(_ =>
                {
                    QuarantineSelectedChanges();
                }, exceptionLogger);

            OpenSuspiciousActivityCsvFileLinkCommand =
                ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
                {
                    OpenSuspiciousActivityCsvFileOnWeb();
                }, this.exceptionLogger);
        }

        public SuspiciousActivityReactiveList SuspiciousActivities { get; }

        public CircuitBreakerActivityReactiveList CircuitBreakerActivities { get; }

        public bool IsAllCircuitBreakerActivitiesChecked
        {
            get => isAllCircuitBreakerActivitiesChecked;
            set => this.RaiseAndSetIfChanged(ref isAllCircuitBreakerActivitiesChecked, value);
        }

        public string SuspiciousActivitiesDocumentLink
        {
            get => suspiciousActivitiesCsvFileLink;
            set => this.RaiseAndSetIfChanged(ref suspiciousActivitiesCsvFileLink, value);
        }

        public ReactiveCommand<object> ViewClosingCommand { get; }

        public ReactiveCommand<object> ApproveSelectedCommand { get; }

        public ReactiveCommand<object> ResumeSyncingCommand { get; }

        public ReactiveCommand<object> QuarantineSelectedCommand { get; }

        public ReactiveCommand<object> WriteToCsvCommand { get; }

        public ReactiveCommand<object> SelectAllActivitiesCommand { get; }

        public ReactiveCommand<object> OpenSuspiciousActivityCsvFileLinkCommand { get; }

        /// <summary>
        /// Returns an empty sequence when no user is logged in, and storage is not opened in that
        /// case. ToList runs the query inside the using block, before the storage is disposed.
        /// </summary>
        private IEnumerable<SuspiciousActivityViewModel> GetUserSuspiciousActivities()
        {
            string userId = userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(userId))
            {
                return Enumerable.Empty<SuspiciousActivityViewModel>();
            }

            using (INdSyncStorage ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return suspiciousActivitiesAdapter.GetSuspiciousActivities(userId, ndSyncStorage)
                                                  .Select(circuitBreakerViewModelFactory.CreateSuspiciousActivityViewModel)
                                                  .ToList();
            }
        }

        /// <summary>
        /// Same pattern as GetUserSuspiciousActivities. The empty-user guard and the ToList before
        /// disposal apply here too.
        /// </summary>
        private IEnumerable<CircuitBreakerActivityViewModel> GetUserCircuitBreakerActivities()
        {
            string userId = userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(userId))
            {
                return Enumerable.Empty<CircuitBreakerActivityViewModel>();
            }

            using (INdSyncStorage ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return circuitBreakerActivitiesAdapter.GetCircuitBreakerActivities(userId, ndSyncStorage)
                                                      .Select(circuitBreakerViewModelFactory.CreateCircuitBreakerActivityViewModel)
                                                      .ToList();
            }
        }

        private void ShowCloseMessageIfNeeded()
        {
            if (!shouldShowCloseMessage)
            {
                return;
            }

            // The flag is cleared before the box is shown, so a repeated close request cannot show
            // the message a second time.
            shouldShowCloseMessage = false;
            dialogFactory.ShowMessageBox(Resources.RansomwareDialogCloseMessage,
                                         Resources.NdSyncMessageBoxCaption,
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// A removal for an id not in the list is a no-op, because the lookup then returns null.
        /// </summary>
        private void ProcessCircuitBreakerActivityRemoval(CircuitBreakerActivity removedCircuitBreakerActivity)
        {
            CircuitBreakerActivityViewModel removedCircuitBreakerActivityViewModel =
                GetCircuitBreakerActivityViewModel(removedCircuitBreakerActivity);

            if (removedCircuitBreakerActivityViewModel != null)
            {
                CircuitBreakerActivities.Remove(removedCircuitBreakerActivityViewModel);
            }
        }

        private CircuitBreakerActivityViewModel GetCircuitBreakerActivityViewModel(CircuitBreakerActivity circuitBreakerActivity)
        {
            // Rows are matched by comparing the view model's Id with the domain object's
            // UniqueIdentifier; FirstOrDefault yields null when nothing matches.
            return CircuitBreakerActivities.FirstOrDefault(activity => activity.Id == circuitBreakerActivity.UniqueIdentifier);
        }

        /// <summary>
        /// An existing row is re-initialized in place, which keeps its view model instance. An
        /// unknown id is treated as a new activity, and adding it triggers the recomputation at
        /// 115.
        /// </summary>
        private void ProcessCircuitBreakerActivityUpdate(CircuitBreakerActivity updatedCircuitBreakerActivity)
        {
            CircuitBreakerActivityViewModel circuitBreakerActivityViewModel =
                GetCircuitBreakerActivityViewModel(updatedCircuitBreakerActivity);

            if (circuitBreakerActivityViewModel != null)
            {
                circuitBreakerActivityViewModel.Initialize(updatedCircuitBreakerActivity);
                return;
            }

            circuitBreakerActivityViewModel = circuitBreakerViewModelFactory.CreateCircuitBreakerActivityViewModel(updatedCircuitBreakerActivity);
            CircuitBreakerActivities.Add(circuitBreakerActivityViewModel);
        }

        private void ProcessSuspiciousActivityUpdate(CircuitBreakerSuspiciousActivity suspiciousActivity)
        {
            SuspiciousActivityViewModel suspiciousActivityViewModel = GetSuspiciousActivityViewModel(suspiciousActivity);
            // The null-conditional skips updates for activities that are not shown; this list
            // never grows after construction.
            suspiciousActivityViewModel?.Initialize(suspiciousActivity);
        }

        private SuspiciousActivityViewModel GetSuspiciousActivityViewModel(CircuitBreakerSuspiciousActivity suspiciousActivity)
        {
            return SuspiciousActivities.FirstOrDefault(activity => activity.Id == suspiciousActivity.UniqueIdentifier);
        }

        private MessageBoxResult ShowApproveSelectedChangesConfirmation()
        {
            return dialogFactory.ShowMessageBox(Resources.ApproveSelectedChangesConfirmationMessage,
                                                Resources.NdSyncMessageBoxCaption,
                                                MessageBoxButton.OKCancel,
                                                MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// ToList takes a snapshot of the checked ids at call time, so the resolver receives a
        /// fixed set even if the list changes while it runs.
        /// </summary>
        private IEnumerable<Guid> GetApprovedChangesIds()
        {
            return CircuitBreakerActivities.Where(a => a.IsChecked)
                                           .Select(a => a.Id)
                                           .ToList();
        }

        /// <summary>
        /// The user action is logged before the checked ids are passed to the resolver.
        /// </summary>
        private void ApproveSelectedChanges()
        {
            actionLogger.Log(ActionTextHelper.UserActionCircuitBreakerApproveSelectedChangesMessage);
            IEnumerable<Guid> approvedChangesIds = GetApprovedChangesIds();
            circuitBreakerResolver.ApproveCircuitBreakerActivities(approvedChangesIds);
        }

        /// <summary>
        /// The message box blocks until dismissed, and only then is the circuit breaker reset and
        /// sync restarted. The flag is cleared before CloseDialogCommand runs, so closing from here
        /// does not also show the close message.
        /// </summary>
        private void ResumeSyncing()
        {
            dialogFactory.ShowMessageBox(Resources.RansomwareResumeSyncingMessage,
                                         Resources.NdSyncMessageBoxCaption,
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Asterisk);
            circuitBreakerResolver.ResetCircuitBreakerState();
            StartSynchronization();
            shouldShowCloseMessage = false;
            CloseDialogCommand.Execute(null);
        }

        private void StartSynchronization()
        {
            // A full pull is skipped while sync is paused, offline or logged out. The
            // circuit-breaker state has already been reset either way.
            if (synchronizationManager.IsSyncPaused || synchronizationManager.IsInternetConnectionAbsent || !synchronizationManager.IsUserLoggedIn)
            {
                return;
            }

            synchronizationManager.RunFullPullSynchronization();
        }

        private MessageBoxResult ShowQuarantineSelectedChangesConfirmation()
        {
            return dialogFactory.ShowMessageBox(Resources.QuarantineSelectedChangesConfirmationMessage,
                                                Resources.NdSyncMessageBoxCaption,
                                                MessageBoxButton.OKCancel,
                                                MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Uses the same checked-id snapshot as approval, then shows a custom message box.
        /// OpenQuarantineFolder is passed to that message box's view model as a callback.
        /// </summary>
        private void QuarantineSelectedChanges()
        {
            IEnumerable<Guid> approvedChangesIds = GetApprovedChangesIds();
            circuitBreakerResolver.QuarantineCircuitBreakerActivities(approvedChangesIds);

            NdSyncMessageBoxViewModel syncMessageBoxView =
                new NdSyncMessageBoxViewModel(Resources.ItemsQuarantinedMessage,
                                              Resources.NdSyncMessageBoxCaption,
                                              MessageBoxButton.OK,
                                              MessageBoxImage.Asterisk,
                                              exceptionLogger,
                                              actionLogger,
                                              null,
                                              OpenQuarantineFolder);

            dialogFactory.ShowDialog<NdSyncMessageBox>(syncMessageBoxView);
        }

        private void OpenQuarantineFolder()
        {
            // Starts a process on the quarantine folder path reported by the quarantine folder
            // manager.
            processesHelper.StartProcess(quarantineFolderManager.QuarantineFolderFullPath);
        }

        private void OpenSuspiciousActivityCsvFileOnWeb()
        {
            processesHelper.StartProcess(SuspiciousActivitiesDocumentLink);
        }

        private void WriteToCsv()
        {
            actionLogger.Log(ActionTextHelper.UserActionCircuitBreakerWriteToCsvMessage);

            // The CSV text is built before the try block, so only the file write and the folder
            // opening are covered by the catch below.
            StringBuilder csvBuilder = new StringBuilder();

            CSVWritingVisitor visitor = new CSVWritingVisitor();
            // The visitor renders each list to text: suspicious activities come first, then
            // circuit-breaker activities, each followed by a line break.
            csvBuilder.AppendLine(SuspiciousActivities.Accept(visitor));
            csvBuilder.AppendLine(CircuitBreakerActivities.Accept(visitor));

            try
            {
                string filePath = GetCsvFileFullPath();
                fileSystemOperationHelper.CreateFile(filePath, csvBuilder.ToString());

                processesHelper.OpenFolderWithSelectedFile(filePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                dialogFactory.ShowMessageBox(Resources.ExportToCsvFileFailedMessage,
                                             Resources.NdSyncMessageBoxCaption,
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Asterisk);
            }
        }

        private string GetCsvFileFullPath()
        {
            return Path.Combine(environmentHelper.GetMyDocumentsFolderPath(), CsvFileName);
        }

        private void SelectAllActivities(object isAllShouldBeSelected)
        {
            // The parameter is cast without a type check; it comes from the select-all checkbox
            // state.
            bool isSelected = (bool) isAllShouldBeSelected;
            // Notifications are suppressed while every row is set, so per-row IsChecked events do
            // not fire one by one. The enabled state is instead taken from the select-all stream
            // at 149.
            using (CircuitBreakerActivities.SuppressChangeNotifications())
            {
                foreach (CircuitBreakerActivityViewModel activity in CircuitBreakerActivities)
                {
                    activity.IsChecked = isSelected;
                }
            }
        }
    }
}

/*
 * Coordinates a sync client's pull and push synchronization across user login and logout, manual
 * pause and resume, loss and return of the internet connection, circuit-breaker triggers and low
 * or full disk. The current state (paused, offline, push running, logged in, scanning local
 * changes) lives in BehaviorSubjects that are both exposed to observers and read as guards by the
 * public methods. Resume and login first scan the sync folder for offline changes while watcher
 * handling and push processing are held back, enqueue the result for push, and only then let pull
 * continue. A one-shot timer starts a full pull 30 minutes after each finished pull, and a second
 * one-shot timer re-checks connectivity every 5 seconds while offline. One shared
 * CancellationTokenSource is cancelled whenever synchronization stops and is replaced before each
 * resume or login.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing
{
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;

    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
    using ZentaNor.Client.Common.Infrastructure;
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.SyncClient.Common.Helpers;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using ZentaNor.SyncClient.Common.Infrastructure.DataConsistency;
    using ZentaNor.SyncClient.Common.Infrastructure.Messages;
    using ZentaNor.SyncClient.Common.Infrastructure.Models;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Exceptions;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
    using ZentaNor.Decorators.Extensions;
    using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
    using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;
    using IUserSettingsAdapter = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IUserSettingsAdapter;

    /// <summary>
    /// Reacts to messages from the global event stream and to calls from the client, turning them
    /// into start, stop, pause and resume steps on the pull and push synchronizers.
    /// </summary>
    public class SynchronizationManager : ISynchronizationManager
    {
        /// <summary>
        /// Milliseconds until the next connectivity check; the timer is armed with period -1, so
        /// each check runs once and is re-armed by hand while the connection is still down.
        /// </summary>
        private const int InternetConnectionCheckInterval = 5000;

        /// <summary>
        /// Minutes, turned into a TimeSpan by ScheduleNextPullSynchronization.
        /// </summary>
        private const int NextPullSynchronizationInterval = 30;

        private readonly IPullSynchronizer pullSynchronizer;

        private readonly IPushSynchronizer pushSynchronizer;

        private readonly IDirectoryChangeWatcher directoryChangeWatcher;

        private readonly IDirectoryChangeHandler directoryChangeHandler;

        private readonly ISynchronizationNotificationManager synchronizationNotificationManager;

        private readonly IUserAdapter userAdapter;

        private readonly IUserSettingsAdapter userSettingsAdapter;

        private readonly IEnvironmentHelper environmentHelper;

        private readonly IPathHelper pathHelper;

        private readonly IRepositoryManager repositoryManager;

        private readonly ISynchronizationHelper synchronizationHelper;

        private readonly IChangeCommandsManager changeCommandsManager;

        private readonly IEventStream globalEvents;

        private readonly IInternetConnectionAdapter internetConnectionAdapter;

        private readonly ILocalChangesTracker localChangesTracker;

        private readonly ICircuitBreakerManager circuitBreakerManager;

        private readonly ICircuitBreakerStateManager circuitBreakerStateManager;

        private readonly INdSyncReplicaManager ndSyncReplicaManager;

        private readonly INdSyncRootFolderHelper ndSyncRootFolderHelper;

        private readonly INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager;

        private readonly IConsistencyManager consistencyManager;

        private readonly IOpenedDocumentsManager openedDocumentsManager;

        private readonly IAppDisplayVersionProvider appDisplayVersionProvider;

        private readonly IAlternateDataStreamConsistencyManager alternateDataStreamConsistencyManager;

        private readonly IActionLogger actionLogger;

        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Pause resets this while it stops synchronization and sets it afterwards; Resume waits on
        /// it, so a Resume that races a Pause blocks until the stopping steps are done.
        /// </summary>
        private readonly ManualResetEventSlim pauseEvent;

        /// <summary>
        /// Runs a full pull when it fires; it is one-shot and is re-armed only by
        /// ScheduleNextPullSynchronization.
        /// </summary>
        private readonly Timer synchronizationTimer;

        private readonly Timer internetConnectionCheckTimer;

        /// <summary>
        /// Makes the check-and-set in OnInternetConnectionLost atomic, so several lost-connection
        /// messages arriving together stop synchronization and notify only once.
        /// </summary>
        private readonly object noInternetConnectionLock;

        private readonly BehaviorSubject<bool> trackingLocalChangesSubject;

        private readonly BehaviorSubject<bool> internetConnectionAbsentSubject;

        private readonly BehaviorSubject<bool> syncPausedSubject;

        private readonly BehaviorSubject<bool> pushSyncInProgressSubject;

        private readonly BehaviorSubject<bool> userLoggedInSubject;

        /// <summary>
        /// Not readonly because a cancelled source cannot be reused; RefreshCancellationToken swaps
        /// in a new one before each resume or login.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Set when sync-list changes arrive while paused or offline; the next
        /// ResumePullSynchronization turns it into a full pull and clears it.
        /// </summary>
        private bool fullPullOnResume;

        public SynchronizationManager(
            IPullSynchronizer pullSynchronizer,
            IPushSynchronizer pushSynchronizer,
            IDirectoryChangeWatcher directoryChangeWatcher,
            IDirectoryChangeHandler directoryChangeHandler,
            ISynchronizationNotificationManager synchronizationNotificationManager,
            IUserAdapter userAdapter,
            IUserSettingsAdapter userSettingsAdapter,
            IEnvironmentHelper environmentHelper,
            IPathHelper pathHelper,
            IRepositoryManager repositoryManager,
            ISynchronizationHelper synchronizationHelper,
            IChangeCommandsManager changeCommandsManager,
            IEventStream globalEvents,
            IInternetConnectionAdapter internetConnectionAdapter,
            ILocalChangesTracker localChangesTracker,
            ICircuitBreakerManager circuitBreakerManager,
            ICircuitBreakerStateManager circuitBreakerStateManager,
            INdSyncReplicaManager ndSyncReplicaManager,
            INdSyncRootFolderHelper ndSyncRootFolderHelper,
            INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager,
            IConsistencyManager consistencyManager,
            IOpenedDocumentsManager openedDocumentsManager,
            IAppDisplayVersionProvider appDisplayVersionProvider,
            IAlternateDataStreamConsistencyManager alternateDataStreamConsistencyManager,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger)
        {
            this.pullSynchronizer = pullSynchronizer;
            this.pushSynchronizer = pushSynchronizer;
            this.directoryChangeWatcher = directoryChangeWatcher;
            this.directoryChangeHandler = directoryChangeHandler;
            this.synchronizationNotificationManager = synchronizationNotificationManager;
            this.userAdapter = userAdapter;
            this.userSettingsAdapter = userSettingsAdapter;
            this.environmentHelper = environmentHelper;
            this.pathHelper = pathHelper;
            this.repositoryManager = repositoryManager;
            this.synchronizationHelper = synchronizationHelper;
            this.changeCommandsManager = changeCommandsManager;
            this.globalEvents = globalEvents;
            this.internetConnectionAdapter = internetConnectionAdapter;
            this.localChangesTracker = localChangesTracker;
            this.circuitBreakerManager = circuitBreakerManager;
            this.circuitBreakerStateManager = circuitBreakerStateManager;
            this.ndSyncReplicaManager = ndSyncReplicaManager;
            this.ndSyncRootFolderHelper = ndSyncRootFolderHelper;
            this.ndSyncRegisteredFileSystemOperationsManager = ndSyncRegisteredFileSystemOperationsManager;
            this.consistencyManager = consistencyManager;
            this.openedDocumentsManager = openedDocumentsManager;
            this.appDisplayVersionProvider = appDisplayVersionProvider;
            this.alternateDataStreamConsistencyManager = alternateDataStreamConsistencyManager;
            this.actionLogger = actionLogger;
            this.exceptionLogger = exceptionLogger;
            // Created signaled so that a Resume with no earlier Pause does not block.
            this.pauseEvent = new ManualResetEventSlim(true);
            // Timer(callback) starts with an infinite due time, so neither timer fires until
            // Change arms it.
            this.synchronizationTimer = new Timer(_ => this.RunFullPullSynchronization());
            this.internetConnectionCheckTimer = new Timer(_ => this.CheckInternetConnection());
            this.noInternetConnectionLock = new object();
            this.trackingLocalChangesSubject = new BehaviorSubject<bool>(false);
            this.cancellationTokenSource = new CancellationTokenSource();
            this.internetConnectionAbsentSubject = new BehaviorSubject<bool>(false);
            this.syncPausedSubject = new BehaviorSubject<bool>(false);
            this.pushSyncInProgressSubject = new BehaviorSubject<bool>(false);
            this.userLoggedInSubject = new BehaviorSubject<bool>(false);

            // Every lost-connection message goes to OnInternetConnectionLost, which ignores
            // repeats while the offline flag is already set.
            this.globalEvents.Of<GoToNoInternetStateMessage>()
                .ObserveLatestOn(Scheduler.Immediate)
                .Subscribe(_ => this.OnInternetConnectionLost());

            // Start messages become true and finish messages false, merged into one stream that
            // keeps pushSyncInProgressSubject current.
            this.globalEvents.Of<PushSyncStartedMessage>()
                .Select(_ => true)
                .Merge(
                    this.globalEvents.Of<PushSyncFinishedMessage>()
                        .Select(_ => false))
                .Subscribe(
                    pushSyncInProgress =>
                        {
                            this.pushSyncInProgressSubject.OnNext(pushSyncInProgress);
                        });

            // After a push that deleted items, the sync list is topped up again, unless a pull is
            // queued; a queued pull refills the list itself in ProcessPullSyncResult when it
            // finishes.
            this.globalEvents.Of<PushSyncFinishedMessage>()
                .Where(
                    message =>
                    message.HaveAnyItemsBeenDeletedDuringPushSync && !this.pullSynchronizer.CheckIfPullSyncIsInQueue())
                .Subscribe(_ => this.FillSyncListUpToLimitForContainers());

            // Only messages that report the breaker as triggered restart pull through
            // TriggerCircuitBreaker.
            this.globalEvents.Of<CircuitBreakerStateMessage>()
                .Where(circuitBreakerState => circuitBreakerState.IsTriggered)
                .SubscribeSafe(_ => this.TriggerCircuitBreaker(), this.exceptionLogger, null);

            // A full disk shows a notification and pauses all synchronization the same way a
            // manual Pause does.
            this.globalEvents.Of<DiskIsFullMessage>()
                .Subscribe(_ => this.NoFreeSpaceLeftHandler());
        }

        /// <summary>
        /// The Is* properties read the subjects' current values, while the observables pass on only
        /// changed values through DistinctUntilChanged.
        /// </summary>
        public bool IsInternetConnectionAbsent => this.internetConnectionAbsentSubject.Value;

        public IObservable<bool> InternetConnectionAbsentObservable =>
            this.internetConnectionAbsentSubject.AsObservable().DistinctUntilChanged();

        public bool IsSyncPaused => this.syncPausedSubject.Value;

        public IObservable<bool> SyncPausedObservable => this.syncPausedSubject.AsObservable().DistinctUntilChanged();

        public bool IsPullSyncInProgress => this.pullSynchronizer.IsPullSyncInProgress;

        public IObservable<bool> PullSyncInProgressObservable =>
            this.pullSynchronizer.PullSyncInProgressObservable.DistinctUntilChanged();

        public IObservable<bool> PushSyncInProgressObservable =>
            this.pushSyncInProgressSubject.AsObservable().DistinctUntilChanged();

        public bool IsPushSyncInProgress => this.pushSyncInProgressSubject.Value;

        public bool IsCircuitBreakerTriggered => this.circuitBreakerStateManager.IsTriggered;

        public bool IsTrackingLocalChanges => this.trackingLocalChangesSubject.Value;

        /// <summary>
        /// Unlike the other observables there is no DistinctUntilChanged here, so repeated values
        /// also reach subscribers.
        /// </summary>
        public IObservable<bool> TrackingLocalChangesObservable => this.trackingLocalChangesSubject.AsObservable();

        public bool IsUserLoggedIn => this.userLoggedInSubject.Value;

        public IObservable<bool> UserLoggedInObservable => this.userLoggedInSubject.AsObservable();

        /// <summary>
        /// Also the synchronizationTimer callback, so it can run on a timer thread. It blocks on
        /// the user id task for logging, cancels any pending timed run so the two do not overlap,
        /// and hands the pull result to ProcessPullSyncResult, which arms the timer again.
        /// </summary>
        public void RunFullPullSynchronization()
        {
            this.actionLogger.Log(ActionTextHelper.FullPullSynchronizationStartingMessage, this.userAdapter.GetCurrentUserId().Result);
            this.actionLogger.Log(ActionTextHelper.CurrentApplicationVersionMessageFormat, this.appDisplayVersionProvider.GetAppDisplayVersion());
            this.UnscheduleNextPullSynchronization();
            this.pullSynchronizer.RunFullPullSynchronization().Subscribe(this.ProcessPullSyncResult);
        }

        public void ApplySyncListChanges()
        {
            if (!this.IsUserLoggedIn)
            {
                return;
            }

            // Read before Stop so the choice below reflects whether a pull was queued before
            // stopping.
            var isFullPullCurrentlyRunning = this.pullSynchronizer.CheckIfPullSyncIsInQueue();

            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Stop synchronization on applies changes made to list of synced containers");
            this.pullSynchronizer.Stop();

            // While paused or offline, pull is left stopped and the change is deferred: the next
            // resume runs a full pull in place of the narrower apply-changes pull.
            if (this.IsSyncPaused || this.IsInternetConnectionAbsent)
            {
                this.fullPullOnResume = true;
                return;
            }

            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Resume synchronization on applies changes made to list of synced containers");
            this.pullSynchronizer.Resume();

            // If a pull was already queued when the list changed, it is replaced by a full pull
            // rather than the apply-changes pull.
            if (isFullPullCurrentlyRunning)
            {
                this.RunFullPullSynchronization();
                return;
            }

            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Applies changes made to list of synced containers");
            this.UnscheduleNextPullSynchronization();
            this.pullSynchronizer.RunApplySyncListChangesPullSynchronization().Subscribe(this.ProcessPullSyncResult);
        }

        public void ApplyRenamedLongPathItems(List<LongPathItem> longPathItems)
        {
            // Unlike ApplySyncListChanges, nothing is deferred here; when any guard fails the
            // renamed items are simply not synced now.
            if (!this.IsUserLoggedIn || this.IsInternetConnectionAbsent || this.IsSyncPaused || this.IsPullSyncInProgress)
            {
                return;
            }

            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Run synchronization for long path items after rename");

            // The result only updates notifications, folders and the disk-space setting; it does
            // not refill the sync list, reset failed commands or schedule the next pull.
            this.pullSynchronizer.RunLongPathItemSynchronization(longPathItems)
                .SubscribeSafe(
                    result => { this.ProcessLongPathItemPullSyncResult(result); },
                    this.exceptionLogger,
                    null);
        }

        /// <summary>
        /// The paused flag stays true until Resume or logout clears it, and
        /// OnInternetConnectionRestore will not resume while it is set.
        /// </summary>
        public void Pause()
        {
            this.actionLogger.Log(ActionTextHelper.SynchronizationPausingMessage);

            // Blocks a concurrent Resume until the stopping steps below are done.
            this.pauseEvent.ResetIfSet();

            // Published before stopping, so guards such as ApplySyncListChanges already see the
            // paused state while synchronization is being stopped.
            this.syncPausedSubject.OnNext(true);

            this.StopSynchronization();

            this.pauseEvent.Set();

            this.actionLogger.Log(ActionTextHelper.SynchronizationPausedMessage);
        }

        /// <summary>
        /// Unlike Pause, this leaves the paused flag and pauseEvent alone, stops pull outright
        /// instead of pausing it, and drops queued push work and opened-document tracking.
        /// </summary>
        public void Stop()
        {
            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Stop synchronization on user exit");

            this.StopSynchronization();
            this.pullSynchronizer.Stop();
            this.pushSynchronizer.ClearQueue();
            this.openedDocumentsManager.ClearOpenedDocuments();
        }

        /// <summary>
        /// The order matters: a fresh token is needed before the scan, and the watcher, push queue
        /// and opened documents start before TrackLocalChanges runs on this thread. Pull resumes
        /// only in the continuation, which is skipped when the scan is cancelled or the snapshot
        /// fails.
        /// </summary>
        public void Resume()
        {
            this.actionLogger.Log(ActionTextHelper.SynchronizationResumingMessage);

            this.pauseEvent.Wait();

            // StopSynchronization cancelled the old source; without a new one the scan would throw
            // OperationCanceledException at once.
            this.RefreshCancellationToken();

            this.syncPausedSubject.OnNext(false);

            this.ActivateFileSystemChangesListener();

            this.pushSynchronizer.StartProcessingQueue();

            this.openedDocumentsManager.Start();

            this.TrackLocalChanges(
                this.cancellationTokenSource.Token,
                () =>
                    {
                        this.ResumePullSynchronization();
                        this.actionLogger.Log(ActionTextHelper.SynchronizationResumedMessage);
                    });
        }

        /// <summary>
        /// Public form with an empty continuation, so a scan can be run without resuming pull
        /// afterwards.
        /// </summary>
        public void TrackLocalChanges(CancellationToken token)
        {
            this.TrackLocalChanges(token, () => { });
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a failure part way through leaves the steps
        /// before it in effect and the later ones not run.
        /// </summary>
        public void OnUserLogin()
        {
            try
            {
                this.userLoggedInSubject.OnNext(true);

                this.RefreshCancellationToken();

                this.ndSyncReplicaManager.UpdateReplica();

                this.ndSyncRootFolderHelper.CheckNdSyncFolderContent();

                this.ActivateFileSystemChangesListener();

                this.pushSynchronizer.StartProcessingQueue();

                this.openedDocumentsManager.Start();

                // Not awaited; the storage fill runs whenever the user id task completes,
                // alongside the steps that follow.
                this.userAdapter.GetCurrentUserId().ContinueWith(userId => this.consistencyManager.PopulateStorageWithMissingInformation(userId));

                this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, $"Resume synchronization on user login - {this.userAdapter.GetCurrentUserId().Result}");

                // After the scan, login only resumes pull; it neither honours fullPullOnResume nor
                // arms the pull timer as ResumePullSynchronization does.
                this.TrackLocalChanges(
                    this.cancellationTokenSource.Token,
                    () =>
                        {
                            this.pullSynchronizer.Resume();
                        });
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e);
            }
        }

        /// <summary>
        /// The paused flag is cleared so that the next login does not start in a paused state.
        /// </summary>
        public void OnUserLogout()
        {
            try
            {
                this.syncPausedSubject.OnNext(false);
                this.userLoggedInSubject.OnNext(false);

                // Stop cancels the token and stops the watcher, push queue and pull before the
                // registered file-system operations are removed.
                this.Stop();

                this.ndSyncRegisteredFileSystemOperationsManager.UnregisterAllFileSystemOperations();
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e);
            }
        }

        /// <summary>
        /// The warning shows once: the per-user flag is turned off here and is turned on again only
        /// by UpdateShowLowDiskSpaceNotificationSetting after a pull finds more than 500 MB free.
        /// Only pull is paused; push and the syncPaused flag are left unchanged.
        /// </summary>
        public void EnsureEnoughAmountOfDiskSpaceLeft(string userId)
        {
            if (this.CheckIfEnoughFreeSpaceLeft() || !this.userSettingsAdapter.ShouldShowLowDiskSpaceNotification(userId))
            {
                return;
            }

            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Low disk space left, stops synchronization and notifies the user");

            this.pullSynchronizer.Pause();
            this.userSettingsAdapter.SetShowLowDiskSpaceNotification(userId, false);
            this.synchronizationNotificationManager.ShowLowDiskSpaceWarning();
        }

        /// <summary>
        /// Runs the scan synchronously on the calling thread and invokes trackingPerformedAction
        /// after it, unless the scan was cancelled or the snapshot failed.
        /// </summary>
        private void TrackLocalChanges(CancellationToken token, Action trackingPerformedAction)
        {
            this.trackingLocalChangesSubject.OnNext(true);
            this.actionLogger.Log(ActionTextHelper.TrackingChangesStartedFormat, this.pathHelper.NdSyncRootFolderPath);

            try
            {
                // Not awaited; it runs when the user id task completes, alongside the scan.
                this.userAdapter.GetCurrentUserId().ContinueWith(userId => this.alternateDataStreamConsistencyManager.EnsureAlternateStreamsArePersisted(userId));

                // Watcher events are held back and the push queue is not processed during the
                // scan, so the detected batch is analyzed and enqueued as a whole before
                // processing starts again when both scopes are disposed.
                using (this.directoryChangeHandler.SuppressHandlingChanges(this.directoryChangeWatcher.FileSystemChanges))
                {
                    using (this.pushSynchronizer.SuppressProcessingQueue())
                    {
                        var detectedChanges = this.localChangesTracker.DetectLocalChanges(token);

                        // The breaker sees the full batch of detected push actions before any of
                        // them is enqueued.
                        this.circuitBreakerManager.AnalyzePushActions(detectedChanges);

                        this.pushSynchronizer.PathsToNotifiedFolders.Clear();

                        this.pushSynchronizer.Enqueue(detectedChanges);
                    }
                }
            }
            catch (FileSystemSnapshotException)
            {
                // A failed snapshot pauses all synchronization, so the user must resume by hand;
                // the return skips the continuation, but the finally block still runs.
                this.actionLogger.Log(ActionTextHelper.StableFileSystemSnapshotCreationFailureMessage);

                this.synchronizationNotificationManager.ShowTrackingLocalChangesFailedNotification();

                this.Pause();

                return;
            }
            catch (OperationCanceledException)
            {
                // Reached when StopSynchronization cancels the token during the scan; the
                // continuation is skipped so pull is not resumed after a stop.
                this.actionLogger.Log(ActionTextHelper.TrackingChangesCanceledMessage);

                return;
            }
            catch (Exception e)
            {
                // Any other failure is only logged; execution then falls through to the
                // continuation, so pull is still resumed.
                this.exceptionLogger.Log(e);
            }
            finally
            {
                // Runs on every path, returns included, so the tracking flag never stays true
                // after the scan ends.
                this.trackingLocalChangesSubject.OnNext(false);
                this.actionLogger.Log(ActionTextHelper.TrackingChangesDoneFormat, this.pathHelper.NdSyncRootFolderPath);
            }

            trackingPerformedAction?.Invoke();
        }

        private void RefreshCancellationToken()
        {
            // The old source is disposed before the field is replaced.
            this.cancellationTokenSource.Dispose();
            this.cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Pull is stopped and restarted instead of left running, and the next full pull is set for
        /// 30 minutes from now.
        /// </summary>
        private void TriggerCircuitBreaker()
        {
            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Stop synchronization on trigger circuit breaker");

            this.pullSynchronizer.Stop();

            this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Resume synchronization on trigger circuit breaker");

            this.pullSynchronizer.Resume();
            this.ScheduleNextPullSynchronization();
        }

       private void ResumePullSynchronization()
       {
           // Changes deferred by ApplySyncListChanges while paused or offline are applied here as
           // one full pull, after stopping whatever pull was queued.
           if (this.fullPullOnResume)
           {
               this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Try resume synchronization but it stopped on sync paused or internet connection absent");

               this.pullSynchronizer.Stop();
               this.RunFullPullSynchronization();
               this.fullPullOnResume = false;
           }
           else if (!this.pullSynchronizer.CheckIfFullPullSyncIsInQueue())
           {
               this.ScheduleNextPullSynchronization();
           }

           this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Resume synchronization manually");

           // Runs on both branches, so pull is always resumed by the end of this method.
           this.pullSynchronizer.Resume();
       }

       /// <summary>
       /// The token is cancelled first so that a running scan or sync-list fill can stop, and the
       /// pull timer is cleared so it cannot start a pull while stopped.
       /// </summary>
       private void StopSynchronization()
       {
           this.cancellationTokenSource.Cancel();
           this.UnscheduleNextPullSynchronization();

           this.actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, "Pause synchronization on internet connection lost or manually");

           this.pullSynchronizer.Pause();
           this.pushSynchronizer.StopProcessingQueue();
           this.openedDocumentsManager.Stop();
           this.DeactivateFileSystemChangesListener();
       }

       /// <summary>
       /// StartProcessing is given the same FileSystemChanges stream that TrackLocalChanges
       /// suppresses during a scan.
       /// </summary>
       private void ActivateFileSystemChangesListener()
       {
           this.directoryChangeWatcher.StartWatching();
           this.directoryChangeHandler.StartProcessing(this.directoryChangeWatcher.FileSystemChanges);
       }

       private void DeactivateFileSystemChangesListener()
       {
           this.directoryChangeWatcher.StopWatching();
           this.directoryChangeHandler.StopProcessing();
       }

       /// <summary>
       /// After any full or apply-changes pull: report and tidy, refill the sync list, reset failed
       /// commands, then arm the timer, so timed full pulls keep recurring 30 minutes after each
       /// finished pull.
       /// </summary>
       private void ProcessPullSyncResult(PullSyncResult pullSyncResult)
       {
           this.ProcessLongPathItemPullSyncResult(pullSyncResult);

           this.FillSyncListUpToLimitForContainers();

           this.ResetFailedCommands();

           this.ScheduleNextPullSynchronization();
       }

       private void ProcessLongPathItemPullSyncResult(PullSyncResult pullSyncResult)
       {
           this.synchronizationNotificationManager.ShowSyncSummaryNotification(pullSyncResult);

           this.repositoryManager.ArrangeRepositoriesFolders();

           this.UpdateShowLowDiskSpaceNotificationSetting();
       }

       /// <summary>
       /// With no logged-in user nothing is written; otherwise the flag is set to whether more than
       /// 500 MB is free, which re-enables the low-space warning once space returns.
       /// </summary>
       private void UpdateShowLowDiskSpaceNotificationSetting()
       {
           var userId = this.userAdapter.GetLoggedInUserId();

           if (string.IsNullOrWhiteSpace(userId))
           {
               return;
           }

           var isEnoughFreeSpaceLeft = this.CheckIfEnoughFreeSpaceLeft();

           this.userSettingsAdapter.SetShowLowDiskSpaceNotification(userId, isEnoughFreeSpaceLeft);
       }

       private bool CheckIfEnoughFreeSpaceLeft()
       {
           // The check is strictly greater than: exactly 500 MB free counts as not enough.
           return this.environmentHelper.GetFreeSpaceInMb(this.pathHelper.NdSyncRootFolderPath) > 500;
       }

       /// <summary>
       /// Exceptions are logged and swallowed, since this runs from event subscriptions and
       /// pull-result handlers where a throw would reach the caller.
       /// </summary>
       private void FillSyncListUpToLimitForContainers()
       {
           try
           {
               this.synchronizationHelper.FillSyncListUpToLimitForContainers(this.cancellationTokenSource.Token);
           }
           catch (Exception e)
           {
               this.exceptionLogger.Log(e);
           }
       }

       /// <summary>
       /// Skipped when no user is logged in, because the commands are reset per user id.
       /// </summary>
       private void ResetFailedCommands()
       {
           var userId = this.userAdapter.GetLoggedInUserId();

           if (!string.IsNullOrWhiteSpace(userId))
           {
               this.changeCommandsManager.ResetFailedCommands(userId);
           }
       }

       /// <summary>
       /// One-shot: the period is InfiniteTimeSpan, so after it fires, ProcessPullSyncResult must
       /// arm it again.
       /// </summary>
       private void ScheduleNextPullSynchronization()
       {
           this.synchronizationTimer.Change(TimeSpan.FromMinutes(NextPullSynchronizationInterval), Timeout.InfiniteTimeSpan);
       }

       private void UnscheduleNextPullSynchronization()
       {
           // Due time and period of -1 disable the timer without disposing it.
           this.synchronizationTimer.Change(-1, -1);
       }

       private void OnInternetConnectionLost()
       {
           lock (this.noInternetConnectionLock)
           {
               if (this.IsInternetConnectionAbsent)
               {
                   return;
               }

               // The flag is set inside the lock before stopping, so a second message waiting on
               // the lock sees it and returns.
               this.internetConnectionAbsentSubject.OnNext(true);
               this.StopSynchronization();
               this.synchronizationNotificationManager.ShowNoInternetConnectionNotification();
               this.actionLogger.Log(ActionTextHelper.NoInternetConnectionMessage);

               // Starts polling; CheckInternetConnection re-arms this one-shot timer every 5
               // seconds until the connection returns.
               this.internetConnectionCheckTimer.Change(InternetConnectionCheckInterval, -1);
           }
       }

       /// <summary>
       /// A logged-out user counts as restored without checking: for example, after logout the
       /// timer fires, the check is skipped, and OnInternetConnectionRestore clears the offline
       /// flag but does not resume because nobody is logged in.
       /// </summary>
       private void CheckInternetConnection()
       {
           if (this.IsUserLoggedIn && !this.internetConnectionAdapter.IsInternetConnected())
           {
               this.internetConnectionCheckTimer.Change(InternetConnectionCheckInterval, -1);
               return;
           }

           this.OnInternetConnectionRestore();
       }

       /// <summary>
       /// The timer is disabled and the offline flag cleared before the guard, so both happen even
       /// when nothing is resumed.
       /// </summary>
       private void OnInternetConnectionRestore()
       {
           this.actionLogger.Log(ActionTextHelper.InternetConnectionRestoredMessage);

           this.internetConnectionCheckTimer.Change(-1, -1);
           this.internetConnectionAbsentSubject.OnNext(false);

           // A manual pause wins over the restored connection; the user has to resume sync
           // themselves.
           if (this.IsSyncPaused || !this.IsUserLoggedIn)
           {
               return;
           }

           this.Resume();
       }

       /// <summary>
       /// A full disk notifies the user and pauses push and pull alike, unlike
       /// EnsureEnoughAmountOfDiskSpaceLeft, which pauses only pull.
       /// </summary>
       private void NoFreeSpaceLeftHandler()
       {
            this.synchronizationNotificationManager.ShowNoFreeSpaceLeftNotification();
            this.Pause();
       }
    }
}

/*
 * Runs a long-lived background loop that waits until the actions manager signals queued work,
 * announces a push sync, runs a push processor obtained from the provider, and hands the result on
 * before announcing the end. Incoming batches are first parked in the helper's delay queue, and a
 * 500 ms timer started alongside the loop asks the helper to process that queue whenever it is
 * non-empty. EnqueueFromDelay then filters the actions, puts moves first and adds them to the
 * manager. Start and stop share one cancellation token source that ends both the loop and the
 * timer; a restart waits for the previous loop to finish before replacing the source.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive.Disposables;

using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Interfaces;

using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Providers;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public class PushSynchronizer : IPushSynchronizer
    {
        /// <summary>
        /// Period in milliseconds of the timer that checks the delayed-action queue.
        /// </summary>
        private const int DelayForCheckingDelayedFilePushActions = 500;

        private readonly IEventStream globalEvents;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IPushActionsFilter pushActionsFilter;
        private readonly IPushActionsManager pushActionsManager;
        private readonly IPushProcessorProvider pushProcessorProvider;
        private readonly IPushSyncResultProcessor pushSyncResultProcessor;
        private readonly IPushSynchronizerHelper pushSynchronizerHelper;

        /// <summary>
        /// Replaced on every start; cancellationToken is cached from the current source and read by
        /// both the loop and the timer subscription.
        /// </summary>
        private Task processingPushActionsTask;
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;

        private readonly object lockObject = new object();
        /// <summary>
        /// Checked once outside the lock as a fast path and again inside it, so racing starts or
        /// stops take effect only once.
        /// </summary>
        private bool isPushQueueProcessing;

        public PushSynchronizer(IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IPushActionsFilter pushActionsFilter,
            IPushActionsManager pushActionsManager,
            IPushProcessorProvider pushProcessorProvider,
            IPushSyncResultProcessor pushSyncResultProcessor,
            IPushSynchronizerHelper pushSynchronizerHelper)
        {
            this.globalEvents = globalEvents;
            this.exceptionLogger = exceptionLogger;
            this.pushActionsFilter = pushActionsFilter;
            this.pushActionsManager = pushActionsManager;
            this.pushProcessorProvider = pushProcessorProvider;
            this.pushSyncResultProcessor = pushSyncResultProcessor;
            this.pushSynchronizerHelper = pushSynchronizerHelper;

            PathsToNotifiedFolders = new HashSet<string>();

            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
        }

        public HashSet<string> PathsToNotifiedFolders { get; }

        public void StartProcessingQueue()
        {
            if (isPushQueueProcessing)
                return;

            lock (lockObject)
            {
                if (isPushQueueProcessing)
                    return;

                // Must come before the source is replaced: the old loop reads the
                // cancellationToken field on each pass and would pick up the new, uncancelled
                // token and keep running.
                EnsureProcessingTaskCompleted();

                UpdateCancellationToken();

                // LongRunning hints the scheduler to give the blocking loop its own thread rather
                // than a pool thread.
                processingPushActionsTask = Task.Factory.StartNew(ProcessPushActions, TaskCreationOptions.LongRunning);

                isPushQueueProcessing = true;

                // Passing the token ends this subscription when StopProcessingQueue cancels the
                // source, together with the loop.
                GetIntervalObservable(DelayForCheckingDelayedFilePushActions)
                    .Where(_ => pushSynchronizerHelper.QueueOfDelayedFilePushActions.Any())
                    .Subscribe(_ =>
                    {
                        pushSynchronizerHelper.ProcessDelayedFilePushActionsQueue(this);
                    },
                    ex =>
                    {
                        exceptionLogger.Log(ex, false, false);
                    },
                    cancellationToken);
            }
        }

        public void StopProcessingQueue()
        {
            if (!isPushQueueProcessing) return;

            lock (lockObject)
            {
                if (!isPushQueueProcessing) return;

                cancellationTokenSource.Cancel();

                isPushQueueProcessing = false;
            }
        }

        /// <summary>
        /// Disposing the returned object always starts the queue, even if it was already stopped
        /// before this call.
        /// </summary>
        public IDisposable SuppressProcessingQueue()
        {
            StopProcessingQueue();
            return Disposable.Create(StartProcessingQueue);
        }

        public void ClearQueue()
        {
            pushActionsManager.Clear();
        }

        /// <summary>
        /// These actions are neither filtered nor added to the manager here; each waits in the
        /// helper's delay queue.
        /// </summary>
        public void Enqueue(IEnumerable<PushActionInfo> pushActionInfos)
        {
            foreach (var pushActionInfo in pushActionInfos)
                pushSynchronizerHelper.EnqueueDelayedFilePushAction(pushActionInfo);
        }

        public void EnqueueFromDelay(IEnumerable<PushActionInfo> pushActionInfos)
        {
            // Moves bypass the filter; the query is deferred, so it is evaluated once for each of
            // the two passes below.
            var filteredActions = pushActionInfos.Where(k => pushActionsFilter.CheckIfActionShouldBeProcessed(k) || k.ActionType == PushActionType.Move);
            var actionsForProcessing = new List<PushActionInfo>();
            // Moves go first, file moves before folder moves, and within each group deeper old
            // paths first, e.g. a\b\c.txt (3 segments) before a\d.txt (2); all other actions
            // follow in input order.
            actionsForProcessing.AddRange(filteredActions.Where(k => k.ActionType == PushActionType.Move)
                                                         .OrderByDescending(k => k.IsItemFile)
                                                         .ThenByDescending(k => k.ItemOldRelativePath?.Split('\\').Length));
            actionsForProcessing.AddRange(filteredActions.Where(k => k.ActionType != PushActionType.Move));
            pushActionsManager.Add(actionsForProcessing);
        }

        public void Enqueue(PushActionInfo pushActionInfo)
        {
            // Unlike the batch overload, this one skips the delay queue and adds straight to the
            // manager once the filter accepts it.
            var shouldBeProcessed = pushActionsFilter.CheckIfActionShouldBeProcessed(pushActionInfo);

            if (!shouldBeProcessed)
                return;

            pushActionsManager.Add(new[] { pushActionInfo });
        }

        public bool IsInPushQueue(SyncItem syncItem)
        {
            return pushActionsManager.CheckIfContainsPushActionFor(syncItem);
        }

        /// <summary>
        /// Called under the lock, so a restart blocks until the previous loop, including a
        /// processor run in progress, has returned.
        /// </summary>
        private void EnsureProcessingTaskCompleted()
        {
            processingPushActionsTask?.Wait();
            processingPushActionsTask?.Dispose();
        }

        /// <summary>
        /// The old source is disposed only after its loop has ended, and its cancellation has
        /// already ended the previous timer subscription.
        /// </summary>
        private void UpdateCancellationToken()
        {
            cancellationTokenSource.Dispose();

            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
        }

        /// <summary>
        /// A stop cancels the token during the wait; the resulting OperationCanceledException is
        /// logged by the catch, and the loop condition then ends the loop.
        /// </summary>
        private void ProcessPushActions()
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    WaitForPushActionAvailability();

                    // Pushed only once work is available; the matching finished message follows in
                    // ProcessPushSyncResult unless processing throws first.
                    globalEvents.Push(new PushSyncStartedMessage());

                    // A processor is resolved for every round, and it receives the loop's token.
                    var pushSyncResult = pushProcessorProvider.GetPushProcessor().ProcessPushActions(cancellationToken);

                    ProcessPushSyncResult(pushSyncResult);
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex, false, false);
                }
            }
        }

        private void WaitForPushActionAvailability()
        {
            pushActionsManager.PushActionAvailableEvent.Wait(cancellationToken);
        }

        private void ProcessPushSyncResult(PushSyncResult pushSyncResult)
        {
            PathsToNotifiedFolders.Clear();
            pushSyncResultProcessor.ProcessPushSyncResult(pushSyncResult);

            globalEvents.Push(new PushSyncFinishedMessage(pushSyncResult.WasSyncedDocumentSuccessfullyDeleted));
        }

        private IObservable<long> GetIntervalObservable(int periodInMilliseconds)
        {
            var interval = TimeSpan.FromMilliseconds(periodInMilliseconds);
            // Sampling at the same period as the interval passes on the latest tick at most once
            // per period.
            return Observable.Interval(interval).Sample(interval);
        }
    }
}

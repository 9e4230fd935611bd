/*
 * Runs pull synchronizations one at a time. Each Run* method and SynchronizeDocument gets a
 * strategy from the factory, queues it and returns its ResultObservable, while a long-running task
 * started in the constructor takes strategies off the queue and executes them. Pause, Resume and
 * Stop control that task through a shared CancellationTokenSource. The current strategy is kept in
 * a field so it can be paused and later resumed. ExecuteChangeCommand bypasses the queue.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using ZentaNor.SyncClient.Common.DAL.Models;
    using ZentaNor.SyncClient.Common.Helpers;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using ZentaNor.SyncClient.Common.Infrastructure.Models;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;
    using System.Threading.Tasks;
    using ContractInterfaces = ZentaNor.Client.Common.Contracts.Interfaces;

    public class PullSynchronizer : IPullSynchronizer
    {
        private readonly IPullActionFactory pullActionFactory;
        private readonly ContractInterfaces.IExceptionLogger exceptionLogger;
        private readonly IPullSyncStrategyFactory pullSyncStrategyFactory;
        private readonly ICircuitBreakerStateManager circuitBreakerStateManager;
        private readonly IContainerLockProvider containerLockProvider;
        /// <summary>
        /// Starts at false, and each new subscriber immediately receives the latest value.
        /// </summary>
        private readonly BehaviorSubject<bool> pullSyncInProgressSubject;
        /// <summary>
        /// Stop replaces this collection, so the consumer reads the field when it starts instead of
        /// holding one instance.
        /// </summary>
        private BlockingCollection<PullSyncStrategyBase> pullSynchronizations;
        /// <summary>
        /// Set while a strategy executes. It stays set if Execute ends by throwing, which lets the
        /// next consumer run resume that strategy.
        /// </summary>
        private PullSyncStrategyBase onGoingPullSynchronization;
        /// <summary>
        /// Resume replaces this source; once it is cancelled, the consumer stops taking new work.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private Task processQueueTask;

        public PullSynchronizer(
            IPullActionFactory pullActionFactory,
            ContractInterfaces.IExceptionLogger exceptionLogger,
            IPullSyncStrategyFactory pullSyncStrategyFactory,
            ICircuitBreakerStateManager circuitBreakerStateManager,
            IContainerLockProvider containerLockProvider)
        {
            this.pullActionFactory = pullActionFactory;
            this.exceptionLogger = exceptionLogger;
            this.pullSyncStrategyFactory = pullSyncStrategyFactory;
            this.circuitBreakerStateManager = circuitBreakerStateManager;
            this.containerLockProvider = containerLockProvider;

            this.pullSynchronizations = new BlockingCollection<PullSyncStrategyBase>();
            this.cancellationTokenSource = new CancellationTokenSource();
            this.pullSyncInProgressSubject = new BehaviorSubject<bool>(false);
            // The consumer is running from construction, so queued strategies execute without any
            // prior Resume call.
            this.processQueueTask = Task.Factory.StartNew(this.ProcessSynchronizationQueue, TaskCreationOptions.LongRunning);
        }

        public bool IsPullSyncInProgress => this.pullSyncInProgressSubject.Value;

        public IObservable<bool> PullSyncInProgressObservable => this.pullSyncInProgressSubject.AsObservable();


        public IObservable<PullSyncResult> RunFullPullSynchronization()
        {
            // While the circuit breaker is triggered, a full pull is replaced by the
            // circuit-breaker strategy.
            var strategy = this.circuitBreakerStateManager.IsTriggered
               ? this.pullSyncStrategyFactory.GetCircuitBreakerPullSyncStrategy()
               : this.pullSyncStrategyFactory.GetFullPullSyncStrategy();

            this.pullSynchronizations.Add(strategy);

            return strategy.ResultObservable;
        }

        public IObservable<PullSyncResult> RunApplySyncListChangesPullSynchronization()
        {
            var strategy = this.pullSyncStrategyFactory.GetApplySyncListChangesPullSyncStrategy();

            this.pullSynchronizations.Add(strategy);

            return strategy.ResultObservable;
        }

        public IObservable<PullSyncResult> RunPartialPullSynchronization(SyncItem containerSyncItem)
        {
            var strategy = this.pullSyncStrategyFactory.GetPartialPullSyncStrategy(containerSyncItem);

            this.pullSynchronizations.Add(strategy);

            return strategy.ResultObservable;
        }

        public IObservable<PullSyncResult> RunLongPathItemSynchronization(List<LongPathItem> longPathItems)
        {
            var strategy = this.pullSyncStrategyFactory.GetLongPathItemPullSyncStrategy(longPathItems);

            this.pullSynchronizations.Add(strategy);

            return strategy.ResultObservable;
        }

        public IObservable<PullSyncResult> SynchronizeDocument(SyncItem documentSyncItem)
        {
            var strategy = this.pullSyncStrategyFactory.GetDocumentPullSyncStrategy(documentSyncItem);

            this.pullSynchronizations.Add(strategy);

            return strategy.ResultObservable;
        }

        public IObservable<PullSyncResult> RunRestorePullSynchronization()
        {
            var strategy = this.pullSyncStrategyFactory.GetRestorePullSyncStrategy();

            this.pullSynchronizations.Add(strategy);

            return strategy.ResultObservable;
        }

        public void Pause()
        {
            // Cancelling ends the consumer's wait on the queue, and strategies still queued stay
            // there for Resume.
            this.cancellationTokenSource.Cancel();

            this.onGoingPullSynchronization?.Pause();
        }

        public void Resume()
        {
            // Only acts after Pause or Stop; otherwise the running consumer is left alone.
            if (!this.cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            var previousTokenSource = this.cancellationTokenSource;
            this.cancellationTokenSource = new CancellationTokenSource();
            var token = this.cancellationTokenSource.Token;

            // The new consumer starts only after the old task has finished, so the two never drain
            // the queue together, and the old token source is disposed only then.
            this.processQueueTask.ContinueWith(_ =>
            {
                previousTokenSource.Dispose();
                this.processQueueTask = Task.Factory.StartNew(this.ProcessSynchronizationQueue, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            });
        }

        public void Stop()
        {
            // Closes the current collection to additions; it is then discarded along with any
            // strategies still in it.
            this.pullSynchronizations.CompleteAdding();

            this.cancellationTokenSource.Cancel();

            this.onGoingPullSynchronization?.Pause();
            this.onGoingPullSynchronization = null;

            // New strategies can be queued into this collection, but none run until Resume starts
            // a consumer, because the token stays cancelled.
            this.pullSynchronizations = new BlockingCollection<PullSyncStrategyBase>();
        }

        public bool CheckIfPullSyncIsInQueue()
        {
            return this.onGoingPullSynchronization != null || this.pullSynchronizations.Any();
        }

        public bool CheckIfFullPullSyncIsInQueue()
        {
            // Enumerating the BlockingCollection here reads its items without removing them.
            return this.onGoingPullSynchronization is FullPullSyncStrategy || this.pullSynchronizations.Any(sync => sync is FullPullSyncStrategy);
        }

        private void ProcessSynchronizationQueue()
        {
            try
            {
                // A strategy interrupted by an earlier Pause is resumed before any queued work.
                if (this.onGoingPullSynchronization != null)
                {
                    this.pullSyncInProgressSubject.OnNext(true);
                    this.onGoingPullSynchronization?.Resume();
                    this.onGoingPullSynchronization = null;
                    this.pullSyncInProgressSubject.OnNext(false);
                }

                // Blocks until a strategy arrives or the token is cancelled; cancellation ends the
                // loop with an OperationCanceledException.
                foreach (var pullSync in this.pullSynchronizations.GetConsumingEnumerable(this.cancellationTokenSource.Token))
                {
                    this.pullSyncInProgressSubject.OnNext(true);
                    this.onGoingPullSynchronization = pullSync;
                    // Execute runs synchronously on this thread, so queued strategies never
                    // overlap.
                    this.onGoingPullSynchronization.Execute();
                    this.onGoingPullSynchronization = null;
                    this.pullSyncInProgressSubject.OnNext(false);
                }
            }
            catch (Exception ex)
            {
                if (ex.IsCancellationException())
                {
                    // Cancellation is the normal way out after Pause or Stop, so it is not logged.
                    return;
                }

                this.exceptionLogger.Log(ex, true, false);
            }
            finally
            {
                // Ensures the progress flag ends false however the loop exits.
                this.pullSyncInProgressSubject.OnNext(false);
            }
        }

        public PullActionResult ExecuteChangeCommand(ChangeCommand ndCommand)
        {
            // Runs at once on the caller's thread, outside the queue and without the pause and
            // cancellation handling above.
            return this.pullActionFactory.CreatePullAction(ndCommand, containerLockProvider).Execute();
        }
    }
}

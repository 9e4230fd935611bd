/*
 * Turns change commands into pull actions and runs them on a background loop. Content downloads
 * run in parallel up to a limit; every other action runs alone, only after all running work
 * finishes; and actions for the same item id run one after another. Add queues actions in the pull
 * actions manager at once, except deletions of non-container items, which are held back until
 * CompleteAdding so they follow everything added before. StartProcessing launches the loop, and
 * the loop can end on its own only after CompleteAdding. WaitForCompletion then blocks until the
 * manager is empty, no fetched action is still being handed on, and every started task has
 * finished, while results from all actions collect in a shared list read through Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull
{
    public class PullProcessor : IPullProcessor
    {
        /// <summary>
        /// Download concurrency is this many times the processor count; with 4 processors, up to 8
        /// content downloads run at once.
        /// </summary>
        private const int ProcessorCountMultiplier = 2;

        private readonly IPullActionFactory pullActionFactory;
        private readonly IPullActionsManager pullActionsManager;
        private readonly IContainerLockProvider containerLockProvider;
        private readonly IPullActionProcessor pullActionProcessor;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Filled from worker threads by ExecutePullAction, so every access locks the list itself.
        /// </summary>
        private readonly ICollection<PullActionResult> processedPullActionsResults;
        /// <summary>
        /// Document deletions collected by Add since the last CompleteAdding; read and written
        /// without a lock.
        /// </summary>
        private readonly List<PullActionBase> documentDeletionPullActions;
        /// <summary>
        /// Last task started for each item id, so a new action for the same id can be chained after
        /// it; guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, Task> ongoingPullActions;
        private readonly int maximumOngoingDownloadRequests;
        /// <summary>
        /// Reset through the callback passed to GetPullActionToProcess and set again once the
        /// fetched action is tracked or none was fetched; WaitForCompletion waits on it after the
        /// manager drains. It starts set, so waiting does not block before any action is fetched.
        /// </summary>
        private readonly ManualResetEventSlim processingPullActionCompletedEvent;

        /// <summary>
        /// Volatile because CompleteAdding writes it while the loop reads it on its own thread.
        /// </summary>
        private volatile bool isAddingCompleted;
        /// <summary>
        /// Replaced by each StartProcessing, so a stop only affects the current run.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private Task processQueueTask;

        public PullProcessor(
            IPullActionFactory pullActionFactory,
            IPullActionsManager pullActionsManager,
            IContainerLockProvider containerLockProvider,
            IEnvironmentHelper environmentHelper,
            IPullActionProcessor pullActionProcessor,
            IExceptionLogger exceptionLogger)
        {
            this.pullActionFactory = pullActionFactory;
            this.pullActionsManager = pullActionsManager;
            this.containerLockProvider = containerLockProvider;
            this.pullActionProcessor = pullActionProcessor;
            this.exceptionLogger = exceptionLogger;
            maximumOngoingDownloadRequests = ProcessorCountMultiplier * environmentHelper.GetProcessorsCount();

            processedPullActionsResults = new List<PullActionResult>();
            documentDeletionPullActions = new List<PullActionBase>();
            cancellationTokenSource = new CancellationTokenSource();
            ongoingPullActions = new Dictionary<string, Task>();
            processingPullActionCompletedEvent = new ManualResetEventSlim(true);
        }

        public IEnumerable<PullActionResult> Result
        {
            get
            {
                lock (processedPullActionsResults)
                {
                    // Returns a copy made under the lock, so callers can enumerate it while
                    // actions keep adding results.
                    return processedPullActionsResults.ToArray();
                }
            }
        }

        /// <summary>
        /// Before CompleteAdding, an empty manager only makes the loop fetch again; the loop ends
        /// once adding is completed and the manager holds no action.
        /// </summary>
        private bool IsCompleted => isAddingCompleted && !pullActionsManager.CheckIfHasAnyPullAction();

        private bool IsCancelled => cancellationTokenSource.IsCancellationRequested;

        public void Add(IEnumerable<ChangeCommand> changeCommands)
        {
            var pullActions = changeCommands
                .Select(command => pullActionFactory.CreatePullAction(command, containerLockProvider))
                .ToList();

            // Non-deletion actions go to the manager at once, in command order.
            StorePullActionsForProcessing(
                pullActions.Where(a => CheckIfDocumentDeletionPullAction(a) == false).ToArray());

            // Deletions of non-container items wait here; a delete that targets a container was
            // already queued above.
            documentDeletionPullActions.AddRange(
                pullActions.Where(CheckIfDocumentDeletionPullAction));
        }

        public void CompleteAdding()
        {
            // Held-back deletions are queued only now, after every other action from all Add
            // calls, and the list is cleared so a later batch starts empty.
            StorePullActionsForProcessing(documentDeletionPullActions.ToArray());

            documentDeletionPullActions.Clear();

            isAddingCompleted = true;
            pullActionsManager.CompleteAdding();
        }

        public void WaitForCompletion(CancellationToken token)
        {
            // The three waits run in order: manager drained, no action mid hand-off, then all
            // started tasks done; the last one uses the processor's own token, not the caller's.
            pullActionsManager.WaitUntilEmpty(token);

            WaitForPullActionProcessingCompletion(token);

            WaitForOngoingPullActionsCompletion();
        }

        public void StartProcessing()
        {
            // The previous loop must have exited before its token source is disposed; the new
            // source also drops any earlier stop request.
            processQueueTask?.Wait();
            cancellationTokenSource.Dispose();
            cancellationTokenSource = new CancellationTokenSource();
            // LongRunning gives the loop its own thread, since it blocks on the manager, the
            // semaphore and task waits.
            processQueueTask = Task.Factory.StartNew(ProcessQueue, TaskCreationOptions.LongRunning);
        }

        public void StopProcessing()
        {
            // Only signals the token; the loop exits quietly on the resulting cancellation
            // exception.
            cancellationTokenSource.Cancel();
        }

        private void ProcessQueue()
        {
            try
            {
                // Counts free download slots for this run only; each download task frees its slot
                // in a continuation.
                using var downloadSemaphore = new SemaphoreSlim(maximumOngoingDownloadRequests, maximumOngoingDownloadRequests);
                while (!IsCompleted && !IsCancelled)
                {
                    // Blocks in the manager until an action is available or the token is
                    // cancelled.
                    var pullAction = pullActionsManager.GetPullActionToProcess(
                        () => processingPullActionCompletedEvent.Reset(), cancellationTokenSource.Token);
                    // No action was fetched: mark the hand-off finished and re-check the end
                    // conditions.
                    if (pullAction == null)
                    {
                        processingPullActionCompletedEvent.Set();
                        continue;
                    }

                    var isMultiThreadingPullAction = CheckIfMultiThreadingPullAction(pullAction);

                    try
                    {
                        // Takes a download slot, or for any other action first drains every
                        // running task.
                        Wait(isMultiThreadingPullAction, downloadSemaphore);
                    }
                    catch (Exception exception) when (exception.IsCancellationException())
                    {
                        // Cancelled while waiting: the action was already fetched from the
                        // manager, so it is put back for a later run.
                        StorePullActionsForProcessing(pullAction);
                        throw;
                    }

                    var pullActionTask = GetPullActionTask(pullAction, isMultiThreadingPullAction, downloadSemaphore);

                    // Tracked before it runs, so a later action for the same item id chains after
                    // it and the waits in Wait see it.
                    EnqueuePullActionTask(pullAction, pullActionTask);

                    processingPullActionCompletedEvent.Set();

                    // Non-download actions run here on the loop thread, which keeps them strictly
                    // sequential; download tasks are already running.
                    ExecutePullActionTask(pullActionTask, isMultiThreadingPullAction);
                }

                // After a normal loop end, waits for downloads still in flight.
                WaitForOngoingPullActionsCompletion();
            }
            catch (Exception exception)
            {
                // Cancellation is how a stopped run ends and is not logged; any other failure ends
                // the loop and is logged.
                if (exception.IsCancellationException())
                {
                    return; // sync process cancelled
                }

                exceptionLogger.Log(exception);
            }
            finally
            {
                // Forgets all tasks, so the next run does not chain onto tasks from this one.
                lock (ongoingPullActions)
                {
                    ongoingPullActions.Clear();
                }
            }
        }

        private void StorePullActionsForProcessing(params PullActionBase[] pullActions)
        {
            pullActionsManager.Add(pullActions);
        }

        /// <summary>
        /// A download needs one semaphore slot; any other action waits for all tracked tasks and
        /// clears them, so none of its predecessors is still running when it starts.
        /// </summary>
        private void Wait(bool isMultiThreadingPullAction, SemaphoreSlim downloadSemaphore)
        {
            if (isMultiThreadingPullAction)
            {
                downloadSemaphore.Wait(cancellationTokenSource.Token);
            }
            else
            {
                WaitForOngoingPullActionsCompletion();
                lock (ongoingPullActions)
                {
                    ongoingPullActions.Clear();
                }
            }
        }

        private Task GetPullActionTask(PullActionBase pullAction, bool isMultiThreadingPullAction, SemaphoreSlim downloadSemaphore)
        {
            // Only downloads reach this branch, since any other action cleared the dictionary in
            // Wait. The new action runs after the item's last task, so two downloads for one item
            // never overlap; each still took its own slot and releases it when done.
            if (ongoingPullActions.TryGetValue(GetPullActionKey(pullAction), out var existingTask))
            {
                return existingTask.ContinueWith(_ => ExecutePullAction(pullAction), cancellationTokenSource.Token)
                    .ContinueWith(_ => downloadSemaphore.Release(), cancellationTokenSource.Token);
            }

            if (isMultiThreadingPullAction == false)
            {
                // Created cold; ExecutePullActionTask runs it synchronously on the loop thread.
                return new Task(() => ExecutePullAction(pullAction));
            }

            var pullActionTask = Task.Run(() => ExecutePullAction(pullAction), cancellationTokenSource.Token);
            // If the download task is cancelled, the action is put back into the manager for a
            // later run.
            pullActionTask.ContinueWith(_ => StorePullActionsForProcessing(pullAction), TaskContinuationOptions.OnlyOnCanceled);

            // The continuation is what gets tracked, so waiting on it also waits for the slot to
            // be released.
            return pullActionTask.ContinueWith(_ => downloadSemaphore.Release(), cancellationTokenSource.Token);
        }

        private void ExecutePullActionTask(Task pullActionTask, bool isMultiThreadingPullAction)
        {
            if (isMultiThreadingPullAction == false)
            {
                pullActionTask.RunSynchronously();
            }
        }

        private void EnqueuePullActionTask(PullActionBase pullAction, Task pullActionTask)
        {
            lock (ongoingPullActions)
            {
                ongoingPullActions[GetPullActionKey(pullAction)] = pullActionTask;
            }
        }

        private string GetPullActionKey(PullActionBase pullAction)
        {
            // Actions sharing this item id are serialized by GetPullActionTask.
            return pullAction.ChangeCommand.ItemId;
        }

        private void ExecutePullAction(PullActionBase pullAction)
        {
            // Runs on a pool thread for downloads and on the loop thread otherwise, hence the lock
            // on the result list.
            var pullActionResult = pullActionProcessor.ProcessPullAction(pullAction, cancellationTokenSource.Token);
            lock (processedPullActionsResults)
            {
                processedPullActionsResults.Add(pullActionResult);
            }
        }

        private bool CheckIfDocumentDeletionPullAction(PullActionBase pullAction)
        {
            // Only deletes whose target is not a container count here; these are held back until
            // CompleteAdding.
            return pullAction.Type == PullActionType.Delete && pullAction.IsTargetItemContainer == false;
        }

        private void WaitForOngoingPullActionsCompletion()
        {
            Task[] tasks;
            lock (ongoingPullActions)
            {
                // Snapshot taken under the lock; tasks tracked after it are not waited for.
                tasks = ongoingPullActions.Values.ToArray();
            }

            // Cancelling the processor's token makes this throw, which the loop treats as a stop.
            Task.WaitAll(tasks, cancellationTokenSource.Token);
        }

        private void WaitForPullActionProcessingCompletion(CancellationToken token)
        {
            processingPullActionCompletedEvent.Wait(token);
        }

        private bool CheckIfMultiThreadingPullAction(PullActionBase pullAction)
        {
            // Content-download actions are the ones run in parallel.
            return pullAction.CheckIfDownloadContentPullAction();
        }
    }
}

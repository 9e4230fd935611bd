/*
 * Drains push actions from the push actions manager until it reports none left or the token is
 * cancelled, starting each one as a background task built by the task factory. Between takes, the
 * loop blocks until a new action is signalled or every task started so far has finished. One
 * semaphore, one dictionary of running tasks keyed by ActionKey and one PushSyncResult are shared
 * with every task the factory builds. That same result object is returned from every call on this
 * instance.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PushActionTasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public class PushProcessor : IPushProcessor
    {
        /// <summary>
        /// The semaphore's initial and maximum count is the processor count times this value; for
        /// example, 4 processors give 8 slots.
        /// </summary>
        private const int ProcessorCountMultiplier = 2;

        private readonly IPushActionsManager pushActionsManager;
        private readonly IPushActionTaskFactory pushActionTaskFactory;
        private readonly IExceptionLogger exceptionLogger;
        private readonly PushSyncResult pushSyncResult;
        private readonly SemaphoreSlim uploadSemaphore;
        private readonly Dictionary<string, PushActionTaskBase> ongoingPushActions;

        public PushProcessor(IPushActionsManager pushActionsManager, IPushActionTaskFactory pushActionTaskFactory,
            IEnvironmentHelper environmentHelper, IExceptionLogger exceptionLogger)
        {
            this.pushActionsManager = pushActionsManager;
            this.pushActionTaskFactory = pushActionTaskFactory;
            this.exceptionLogger = exceptionLogger;
            ongoingPushActions = new Dictionary<string, PushActionTaskBase>();

            var processorCount = environmentHelper.GetProcessorsCount() * ProcessorCountMultiplier;
            uploadSemaphore = new SemaphoreSlim(processorCount, processorCount);
            pushSyncResult = new PushSyncResult();
        }

        public PushSyncResult ProcessPushActions(CancellationToken token)
        {
            try
            {
                // The loop ends as soon as CheckIfHasPushActions is false, even while started
                // tasks are still running; this method does not await them.
                while (CheckIfShouldProcessMorePushActions(token))
                {
                    try
                    {
                        var pushAction = pushActionsManager.TakePushAction();
                        if (pushAction == null)
                        {
                            // there are no push actions available at this time, yet there are some push actions in progress and more may be added later,
                            // there can be also case of push processing to be requested manually without being requested by the push actions manager to process push actions
                            continue;
                        }

                        var ongoingPushAction =
                            pushActionTaskFactory.GetPushActionTask(pushAction, pushSyncResult, uploadSemaphore, ongoingPushActions);

                        ongoingPushAction.Launch(token);

                        // The entry is stored after Launch, and a later action with the same
                        // ActionKey overwrites it, so the loop no longer waits on the earlier
                        // task.
                        ongoingPushActions[ongoingPushAction.ActionKey] = ongoingPushAction;
                    }
                    catch (Exception exception)
                    {
                        // Cancellation is rethrown to the outer catch, which ends the loop
                        // quietly; any other failure for a single action is logged and the loop
                        // continues.
                        if (exception.IsCancellationException())
                        {
                            throw;
                        }

                        exceptionLogger.Log(exception, true, false);
                    }

                    WaitBeforeProcessingMore(token);
                }
            }
            catch (Exception exception)
            {
                // Other failures that reach this point, such as ones from the wait or from the
                // has-actions check, end processing; the accumulated result is still returned.
                if (!exception.IsCancellationException())
                {
                    exceptionLogger.Log(exception, true, false);
                }
            }

            return pushSyncResult;
        }

        private bool CheckIfShouldProcessMorePushActions(CancellationToken token)
        {
            return pushActionsManager.CheckIfHasPushActions() && !token.IsCancellationRequested;
        }

        private void WaitBeforeProcessingMore(CancellationToken token)
        {
            // Before any task has been stored, Task.WhenAll over an empty set is already complete,
            // so WaitAny returns at once; a cancelled token makes WaitAny throw
            // OperationCanceledException.
            Task.WaitAny(new[] { GetPushActionAvailabilityTask(token), GetOngoingPushActionsCompletionTask() }, token);
        }

        private Task GetPushActionAvailabilityTask(CancellationToken token)
        {
            // The blocking Wait runs on a pool thread so it can race the completion task in
            // WaitAny; that thread stays blocked until Wait returns or the token is cancelled.
            return Task.Run(() => pushActionsManager.PushActionAvailableEvent.Wait(token), token);
        }

        private Task GetOngoingPushActionsCompletionTask()
        {
            return Task.WhenAll(ongoingPushActions.Values.Select(a => a.ActionTask));
        }
    }
}

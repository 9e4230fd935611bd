/*
 * Base class for pull strategies. A subclass supplies an ordered list of sync steps. Execute runs
 * them one by one against the shared pull processor, logs each step's duration, then publishes one
 * PullSyncResult and completes the observable. Pause cancels the current token and stops the
 * processor. Resume waits until the running Execute has exited, swaps in a new token and runs
 * again, starting from the interrupted step. Step failures other than cancellation are logged and
 * mark the result unsuccessful but do not stop the run.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public abstract class PullSyncStrategyBase
    {
        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Holds the steps still to run. It is filled once and shrinks as steps finish, which makes
        /// it the resume point after Pause.
        /// </summary>
        private readonly Queue<IPullSyncStep> pullSyncSteps;
        /// <summary>
        /// Starts signalled, so Resume does not block if Execute has never run. Execute resets it
        /// and sets it again in its finally block.
        /// </summary>
        private readonly ManualResetEventSlim synchronizationCompletedEvent;

        private readonly ISubject<PullSyncResult> pullSyncResultSubject;
        private readonly IActionLogger actionLogger;
        private CancellationTokenSource cancellationTokenSource;

        private bool areSyncStepsPopulated;
        /// <summary>
        /// Starts true and is only ever cleared by step outcomes, so a single failed step makes the
        /// whole result unsuccessful.
        /// </summary>
        private bool areAllStepsSuccessfull;

        protected abstract string UserId { get; }

        protected PullSyncStrategyBase(IPullProcessor pullProcessor, IExceptionLogger exceptionLogger, IActionLogger actionLogger)
        {
            PullProcessor = pullProcessor;
            this.exceptionLogger = exceptionLogger;

            synchronizationCompletedEvent = new ManualResetEventSlim(true);

            pullSyncSteps = new Queue<IPullSyncStep>();
            cancellationTokenSource = new CancellationTokenSource();
            pullSyncResultSubject = new Subject<PullSyncResult>();

            areAllStepsSuccessfull = true;

            this.actionLogger = actionLogger;
        }

        public IObservable<PullSyncResult> ResultObservable => pullSyncResultSubject.AsObservable();
        protected IPullProcessor PullProcessor { get; private set; }

        public void Execute()
        {
            try
            {
                actionLogger.Log(ActionTextHelper.PullActionResolvedStrategyMessage, GetType().Name);

                // Reset first so that a concurrent Resume waits for this run to exit.
                synchronizationCompletedEvent.Reset();
                EnsureSyncStepsArePopulated();

                var token = cancellationTokenSource.Token;

                PullProcessor.StartProcessing();

                // The step is peeked, run, then dequeued. A step cancelled mid-run stays at the
                // head of the queue and runs again on Resume. Cancellation is also checked after
                // each completed step.
                while (pullSyncSteps.Count != 0)
                {
                    var currentSyncStep = pullSyncSteps.Peek();
                    PerformPullSyncStep(currentSyncStep, token);
                    pullSyncSteps.Dequeue();

                    token.ThrowIfCancellationRequested();
                }

                // After OnCompleted, Rx subjects ignore further OnNext calls, so a later Execute
                // on this instance cannot publish a second result to the same subject.
                var fullSyncResult = new PullSyncResult(areAllStepsSuccessfull, PullProcessor.Result);
                pullSyncResultSubject.OnNext(fullSyncResult);
                pullSyncResultSubject.OnCompleted();
            }
            catch (Exception ex)
            {
                // Cancellation propagates to the caller. Any other exception is logged and
                // swallowed, and in that case no result is published.
                if(ex.IsCancellationException())
                    throw;

                exceptionLogger.Log(ex, true);
            }
            finally
            {
                synchronizationCompletedEvent.Set();
            }
        }

        public void Resume()
        {
            // Waits for a running Execute to finish before replacing the token source, so the old
            // loop never sees the new token.
            synchronizationCompletedEvent.Wait();

            cancellationTokenSource.Dispose();
            cancellationTokenSource = new CancellationTokenSource();

            Execute();
        }

        public void Pause()
        {
            // The token is only observed between steps or inside steps that check it, so the
            // processor is stopped directly as well.
            cancellationTokenSource.Cancel();

            PullProcessor.StopProcessing();
        }

        private void PerformPullSyncStep(IPullSyncStep pullSyncStep, CancellationToken token)
        {
            try
            {
                // Two wall-clock readings are subtracted; for example, readings 2.5 s apart log
                // "2.5" as the step's seconds.
                var stopwatchImitator = DateTime.Now;

                actionLogger.Log(ActionTextHelper.PullActionSyncStepStartedMessage, pullSyncStep.GetType().Name);

                var syncStepResult = pullSyncStep.Execute(UserId, PullProcessor, token);

                var secondsSpent = DateTime.Now.Subtract(stopwatchImitator);
                actionLogger.Log(ActionTextHelper.PullActionSyncStepFinishedMessage, pullSyncStep.GetType().Name, secondsSpent.TotalSeconds.ToString());

                // A step returning false clears the flag; a step returning true leaves it
                // unchanged.
                areAllStepsSuccessfull &= syncStepResult;
            }
            catch (Exception ex)
            {
                if(ex.IsCancellationException())
                    throw;

                exceptionLogger.Log(ex, true);
                areAllStepsSuccessfull = false;
            }
        }

        private void EnsureSyncStepsArePopulated()
        {
            // Prevents the steps from being enqueued twice when Resume calls Execute again.
            if (areSyncStepsPopulated)
                return;

            foreach (var pullSyncStep in GetPullSyncSteps())
                pullSyncSteps.Enqueue(pullSyncStep);

            areSyncStepsPopulated = true;
        }

        protected abstract IEnumerable<IPullSyncStep> GetPullSyncSteps();
    }
}

/*
 * Runs document import jobs on a fixed pool of worker threads that drain a shared blocking queue,
 * and cancels a user's active import session in storage. Start builds the queue, token source and
 * threads, and Enqueue feeds jobs to them. Each worker locks the job's entity and its
 * continuation's entity, runs the job from the factory, then either re-queues the same job or
 * queues its continuation. When no job is running and the queue is empty, a worker raises the
 * private WentIdle event, whose handler checks storage and marks the session UploadFinished. Start
 * and CancelAsync both call CleanUpImport first, which stops and joins the workers before the
 * queue and token source are disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.EventArgs;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Helpers;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using ZentaNor.DocumentImport.Properties;
using NLog;

namespace ZentaNor.DocumentImport.Infrastructure
{
    internal sealed class ImportManager : IImportManager, IDisposable
    {
        /// <summary>
        /// Static, so entity locks are shared by every ImportManager instance in the process; only
        /// the keys matter, and the byte value is always 0.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, byte> processingEntities = new ConcurrentDictionary<Guid, byte>(); 
        private readonly SchedulerConfiguration configuration;
        private readonly IImportJobFactory importJobFactory;
        private readonly IDocumentImportStorageService storageService;
        private readonly IDocumentImportEventManager eventManager;
        private readonly ILogger logger;
        private BlockingCollection<EnqueuedImportJobModel> importQueue;
        private Thread[] uploadThreads;
        /// <summary>
        /// Counts jobs a worker has taken from the queue and not yet finished; zero here together
        /// with an empty queue is what the workers treat as idle.
        /// </summary>
        private volatile int jobsInProgress;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Holds one token source for each CancelAsync call still running, so
        /// CancelActiveSessionOperations and Dispose can interrupt them.
        /// </summary>
        private List<CancellationTokenSource> activeOperationsCancellationTokenSource;
        private readonly object processingEntitiesSyncObject = new object();

        public ImportManager(
            SchedulerConfiguration configuration,
            IImportJobFactory importJobFactory,
            IDocumentImportStorageService storageService,
            ILogger logger,
            IDocumentImportEventManager eventManager)
        {
            this.configuration = Ensure.Any.IsNotNull(configuration, nameof(configuration));
            this.importJobFactory = Ensure.Any.IsNotNull(importJobFactory, nameof(importJobFactory));
            this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            this.logger = Ensure.Any.IsNotNull(logger, nameof(logger));
            this.eventManager = Ensure.Any.IsNotNull(eventManager, nameof(eventManager));
            this.activeOperationsCancellationTokenSource = new List<CancellationTokenSource>();
        }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Raised on a worker thread with the job it just finished, when no job is in progress and
        /// the queue is empty; Start subscribes OnWentIdle and Stop unsubscribes it.
        /// </summary>
        private event EventHandler<EnqueuedImportJobModel> WentIdle;

        public void Start(string userId)
        {
            // Stops and discards any previous workers first; because Stop also removes the
            // OnWentIdle handler, calling Start again leaves a single subscription.
            this.CleanUpImport();

            this.cancellationTokenSource = new CancellationTokenSource();
            WentIdle += this.OnWentIdle;
            this.jobsInProgress = 0;
            this.importQueue = new BlockingCollection<EnqueuedImportJobModel>();
            // One thread per configured worker, all blocking on the same queue; each runs one job
            // at a time, so at most WorkerCount jobs run at once.
            this.uploadThreads = new Thread[this.configuration.WorkerCount];
            for (int i = 0; i < this.uploadThreads.Length; i++)
            {
                this.uploadThreads[i] = new Thread(() => this.ConsumeImportQueueSafe(this.cancellationTokenSource.Token))
                {
                    Name = $"Document Import #{i + 1} {userId}",
                };

                this.uploadThreads[i].Start();
            }

            this.IsStarted = true;
        }

        public void Stop()
        {
            // Cancelling the token and completing the queue both end GetConsumingEnumerable, so
            // each worker leaves its loop after its current job and Join can return; the null
            // checks let Stop run before any Start.
            this.cancellationTokenSource?.Cancel();
            this.importQueue?.CompleteAdding();
            if (this.uploadThreads?.Length > 0)
            {
                foreach (Thread thread in this.uploadThreads)
                {
                    thread.Join();
                }
            }

            WentIdle -= this.OnWentIdle;
            this.IsStarted = false;
        }

        /// <summary>
        /// Only signals the tokens; each CancelAsync call notices this between entity updates and
        /// returns false, leaving the session in the Canceling state.
        /// </summary>
        public void CancelActiveSessionOperations()
        {
            foreach (CancellationTokenSource cancellationTokenSource in this.activeOperationsCancellationTokenSource)
            {
                cancellationTokenSource.Cancel();
            }
        }

        public async Task<bool> CancelAsync(string userId)
        {
            // Stops the workers and discards the queued jobs before storage is changed, so no
            // worker is running while entity states are rewritten.
            this.CleanUpImport();
            CancellationTokenSource sessionCancelOperationCancellationTokenSource = new CancellationTokenSource();
            this.activeOperationsCancellationTokenSource.Add(sessionCancelOperationCancellationTokenSource);
            CancellationToken sessionCancelOperationCancellationToken = sessionCancelOperationCancellationTokenSource.Token;
            using (ScopeContext.PushNestedState("Cancel"))
            {
                try
                {
                    // Storage calls get CancellationToken.None so an update already started
                    // completes; the session token is checked only between entities.
                    DocumentImportSessionEntity activeSession =
                        await this.storageService.GetActiveSessionAsync(userId, CancellationToken.None).ConfigureAwait(false);

                    if (activeSession == null)
                    {
                        this.logger.Debug("There is no active session to cancel.");
                        return false;
                    }

                    // The session is saved as Canceling before any entity changes, and stays
                    // Canceling if the loop below is interrupted.
                    activeSession.State = SessionState.Canceling;
                    await this.storageService.UpdateAsync(activeSession, CancellationToken.None).ConfigureAwait(false);

                    var activeEntities = await this.storageService.GetSessionEntitiesAsync(
                        activeSession.UserId,
                        activeSession.Id,
                        _ => true,
                        CancellationToken.None);
                    // Entries already in a final state are left alone; the filter is lazy, so it
                    // is evaluated during the loop below.
                    IEnumerable<FileSystemEntryEntity> notCompletedEntities = activeEntities.Where(i => !StateSets.ImportEntryFinalStates.Contains(i.State));
                    foreach (var entity in notCompletedEntities)
                    {
                        if (sessionCancelOperationCancellationToken.IsCancellationRequested)
                        {
                            this.logger.Trace($"Cancel operation interrupted. Session {activeSession.Id} is not fully canceled.");
                            return false;
                        }

                        entity.State = ImportEntryState.Canceled;
                        entity.Errors.Add(new ImportError { Message = Resources.DocumentImportCanceledError });
                        await this.storageService.UpdateAsync(entity, CancellationToken.None).ConfigureAwait(false);
                        this.logger.Trace($"Entity {entity.Id} canceled.");
                    }

                    if (sessionCancelOperationCancellationToken.IsCancellationRequested)
                    {
                        this.logger.Trace($"Cancel operation interrupted. Session {activeSession.Id} is not fully canceled.");
                        return false;
                    }

                    activeSession.State = SessionState.Canceled;
                    await this.storageService.UpdateAsync(activeSession, CancellationToken.None).ConfigureAwait(false);
                    this.logger.Trace($"Session {activeSession.Id} canceled.");
                    return true;
                }
                finally
                {
                    // Runs on every exit path, including no active session and storage exceptions,
                    // so the list holds only cancellations still running.
                    this.activeOperationsCancellationTokenSource.Remove(sessionCancelOperationCancellationTokenSource);
                    sessionCancelOperationCancellationTokenSource.Dispose();
                    sessionCancelOperationCancellationTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Needs the queue created by Start; a false result from TryAdd is logged rather than
        /// thrown.
        /// </summary>
        public void Enqueue(EnqueuedImportJobModel entry)
        {
            if (this.importQueue.TryAdd(entry))
            {
                this.logger.Trace($"Enqueued {entry.JobType} for session {entry.SessionId} entity {entry.EntityId}.");
                return;
            }

            this.logger.Error($"Failed to enqueue {entry.JobType} for session {entry.SessionId} entity {entry.EntityId}.");
        }

        /// <summary>
        /// Returns null before the first Start and after CleanUpImport.
        /// </summary>
        public CancellationTokenSource GetSessionCancellationSource()
        {
            return this.cancellationTokenSource;
        }

        /// <summary>
        /// TryAdd fails when the id is already present, so only one caller holds an entity until
        /// TryReleaseEntity removes it.
        /// </summary>
        public bool TryLockEntity(Guid entityId)
        {
            lock (this.processingEntitiesSyncObject)
            {
                return processingEntities.TryAdd(entityId, (byte)0);
            }
        }

        public bool TryReleaseEntity(Guid entityId)
        {
            lock (this.processingEntitiesSyncObject)
            {
                return processingEntities.TryRemove(entityId, out _);
            }
        }

        /// <summary>
        /// Cancels and disposes every pending CancelAsync token source before the workers are
        /// stopped.
        /// </summary>
        public void Dispose()
        {
            foreach (CancellationTokenSource cancellationTokenSource in this.activeOperationsCancellationTokenSource)
            {
                cancellationTokenSource?.Cancel();
                cancellationTokenSource?.Dispose();
            }

            this.activeOperationsCancellationTokenSource.Clear();
            this.CleanUpImport();
        }

        private void CleanUpImport()
        {
            // Stop runs first so every worker has joined before the queue and token source it uses
            // are disposed.
            this.Stop();

            this.cancellationTokenSource?.Dispose();
            this.importQueue?.Dispose();

            this.cancellationTokenSource = null;
            this.importQueue = null;
            this.uploadThreads = null;
        }

        /// <summary>
        /// Worker thread body. The do-while restarts consumption after an unexpected exception, and
        /// ends on cancellation or when a completed queue has been drained.
        /// </summary>
        private void ConsumeImportQueueSafe(CancellationToken cancellationToken)
        {
            this.logger.Info("Start consuming of Import Queue.");

            bool consumeImportQueueFailed = false;

            do
            {
                consumeImportQueueFailed = false;
                try
                {
                    foreach (var importJobModel in this.importQueue.GetConsumingEnumerable(cancellationToken))
                    {
                        // Counted before processing so idle checks in other workers see this job
                        // as in progress while it runs.
                        Interlocked.Increment(ref this.jobsInProgress);

                        try
                        {
                            using (ScopeContext.PushNestedState($"{importJobModel.SessionId} {importJobModel.JobType.Name} {importJobModel.EntityId}"))
                            {
                                // Runs the job synchronously on this thread.
                                bool success = this.ProcessImportJobAsync(importJobModel).GetAwaiter().GetResult();
                                // A true result puts the same job back on the queue:
                                // ProcessImportJobAsync returns true when an entity lock is held
                                // elsewhere and when the job itself returns true. A false result
                                // ends the job and queues its continuation, unless the job's
                                // cancellation context is cancelled, there is no continuation, or
                                // the continuation has PredecessorJobFailed set.
                                if (success)
                                {
                                    this.Enqueue(importJobModel);
                                }
                                else if (!success
                                    && !importJobModel.CancellationContext.IsCancellationRequested
                                    && importJobModel.ContinuationJob != null
                                    && !importJobModel.ContinuationJob.PredecessorJobFailed)
                                {
                                    this.Enqueue(importJobModel.ContinuationJob);
                                }
                            }
                        }
                        finally
                        {
                            Interlocked.Decrement(ref this.jobsInProgress);

                            // For example, with two workers busy, the first to finish sees 1 in
                            // progress and raises nothing. A null queue after cleanup also counts
                            // as empty.
                            if (this.jobsInProgress == 0 && (this.importQueue == null || this.importQueue.Count == 0))
                            {
                                WentIdle?.Invoke(this, importJobModel);
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is ThreadAbortException)
                {
                    this.logger.Debug(ex, "Stop consuming of Import Queue, it is canceled or aborted.");
                }
                catch (Exception ex)
                {
                    // Exceptions from the job itself are caught in ProcessImportJobAsync; anything
                    // reaching here restarts the foreach on the same queue unless the token is
                    // cancelled.
                    this.logger.Fatal(ex, "Fatal error. Entity import status is not determined. Restart consuming of Import Queue.");
                    consumeImportQueueFailed = true;
                }
            }
            while (!cancellationToken.IsCancellationRequested && consumeImportQueueFailed);

            this.logger.Info("Stop consuming of Import Queue");
        }

        /// <summary>
        /// Returns true to have the caller re-queue this job and false to move on to its
        /// continuation. Both entity locks are taken before the job runs and released in finally on
        /// every path.
        /// </summary>
        private async Task<bool> ProcessImportJobAsync(EnqueuedImportJobModel importJobModel)
        {
            Guid entityId = importJobModel.EntityId;
            if (!this.TryLockJobEntities(importJobModel))
            {
                // Another worker holds one of the entities; true makes the caller put the job back
                // on the queue to be tried again.
                return true;
            }

            bool success;
            try
            {
                if (this.importJobFactory.GetInstance(importJobModel.JobType) is IJob job)
                {
                    // Attempt grows only when the job actually runs, not when it is skipped
                    // because a lock is held.
                    importJobModel.Attempt++;
                    success = await job.ExecuteAsync(importJobModel).ConfigureAwait(false);
                }
                else
                {
                    // Thrown inside the try, so an unknown job type is logged by the catch below
                    // and reported as false.
                    throw new NotSupportedException($"Not supported job type {importJobModel.JobType} for entity {importJobModel.EntityId}");
                }
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, $"{importJobModel.JobType}: Failed to import entity {entityId} from session {importJobModel.SessionId}.");
                return false;
            }
            finally
            {
                // A lock that could not be removed forces false, so the job is not re-queued.
                if (!this.TryReleaseJobEntitiesLock(importJobModel))
                {
                    success = false;
                }
            }

            return success;
        }

        private void OnWentIdle(object sender, EnqueuedImportJobModel jobModel)
        {
            // The handler returns at once; the continuation marks the session UploadFinished and
            // raises SessionUploadFinished only if the storage read succeeded and the session
            // counts as finished.
            this.storageService.GetIncompleteSessionEntitiesAsync(jobModel.UserId, jobModel.SessionId).ContinueWith(task =>
            {
                if (task.IsCompleted && !task.IsCanceled && !task.IsFaulted &&
                    this.IsSessionUploadFinished(task.Result.ToList(), jobModel.UserId))
                {
                    try
                    {
                        this.storageService
                            .SetSessionStateAsync(jobModel.UserId, jobModel.SessionId, SessionState.UploadFinished)
                            .GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        // If the state can't be saved, the event is not raised.
                        this.logger.Error(ex, $"Failed to set state of session {jobModel.SessionId}.");
                        return;
                    }
                    this.eventManager.RaiseSessionUploadFinished(new SessionUploadFinishedEventArgs
                    {
                        SessionId = jobModel.SessionId,
                    });
                }
            });
        }

        /// <summary>
        /// Returns true only when each incomplete entity has at least one Failed ancestor, since
        /// such entries cannot finish; an empty list returns true. For example, a pending file
        /// under Failed folder A passes, but an unfinished root entry yields no failed ids and
        /// gives false. The loop runs over a copy, so RemoveAll on the caller's list does not
        /// disturb it.
        /// </summary>
        private bool IsSessionUploadFinished(List<FileSystemEntryEntity> incompleteEntities, string userId)
        {
            List<FileSystemEntryEntity> entitiesToCheck = incompleteEntities.ToList();
            for (int i = 0; i < entitiesToCheck.Count; i++)
            {
                List<Guid> failedParentIds = this.GetFailedParentIds(entitiesToCheck[i], userId);
                if (failedParentIds.Any())
                {
                    incompleteEntities.RemoveAll(entity => entity.ParentId.HasValue && failedParentIds.Contains(entity.ParentId.Value));
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks up the parent chain with one storage read per level and stops at a root entry or a
        /// parent that can't be found, collecting each Failed ancestor nearest first; e.g. file x
        /// under folder B (not failed) under folder A (Failed) yields [A].
        /// </summary>
        private List<Guid> GetFailedParentIds(FileSystemEntryEntity entity, string userId)
        {
            List<Guid> failedParentIds = new List<Guid>();
            if (!entity.ParentId.HasValue)
            {
                return failedParentIds;
            }

            FileSystemEntryEntity parentEntity = this.storageService.GetEntityAsync(userId, entity.ParentId.Value, CancellationToken.None)
                .GetAwaiter().GetResult();
            if (parentEntity == null)
            {
                return failedParentIds;
            }

            if (parentEntity.State == ImportEntryState.Failed)
            {
                failedParentIds.Add(parentEntity.Id);
            }

            failedParentIds.AddRange(this.GetFailedParentIds(parentEntity, userId));
            return failedParentIds;
        }

        /// <summary>
        /// Takes the job's entity and then its continuation's entity; if the second is held, the
        /// first is released, so either both or neither are locked. Monitor locks are re-entrant,
        /// so the lock inside TryLockEntity does not block here.
        /// </summary>
        private bool TryLockJobEntities(EnqueuedImportJobModel jobModel)
        {
            bool lockSucceeded = true;
            lock (this.processingEntitiesSyncObject)
            {
                if (!this.TryLockEntity(jobModel.EntityId))
                {
                    this.logger.Debug($"The entity {jobModel.EntityId} is being processed. Re-queue the job {jobModel.JobType}.");
                    lockSucceeded = false;
                }

                if (lockSucceeded && jobModel.ContinuationJob != null &&
                    !this.TryLockEntity(jobModel.ContinuationJob.EntityId))
                {
                    this.TryReleaseEntity(jobModel.EntityId);
                    this.logger.Debug(
                        $"The entity {jobModel.ContinuationJob.EntityId} is being processed. Re-queue the job {jobModel.JobType}.");
                    lockSucceeded = false;
                }

                return lockSucceeded;
            }
        }

        /// <summary>
        /// Attempts both removals even if the first fails, and returns false if either entity was
        /// missing from the set.
        /// </summary>
        private bool TryReleaseJobEntitiesLock(EnqueuedImportJobModel jobModel)
        {
            bool releaseSucceeded = true;
            lock (this.processingEntitiesSyncObject)
            {
                if (!this.TryReleaseEntity(jobModel.EntityId))
                {
                    this.logger.Error(
                        $"Failed to remove entity {jobModel.EntityId} from from session {jobModel.SessionId} concurrency lock.");
                    releaseSucceeded = false;
                }

                if (jobModel.ContinuationJob != null &&
                    !this.TryReleaseEntity(jobModel.ContinuationJob.EntityId))
                {
                    this.logger.Error(
                        $"Failed to remove entity {jobModel.ContinuationJob.EntityId} from from session {jobModel.SessionId} concurrency lock.");
                    releaseSucceeded = false;
                }

                return releaseSucceeded;
            }
        }
    }
}

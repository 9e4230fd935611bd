/*
 * Runs a per-user background purge of import sessions that have reached the Done state. Start
 * creates a queue, a set of queued session ids, a cancellation source and a configured number of
 * worker tasks for one user, then enqueues the first batch. While the service runs for that same
 * user, EnqueueSessionsPurge can add further batches. Each worker takes queued sessions and runs a
 * purge-session job synchronously for each one, then removes the id from the set. Stop completes
 * the queue, cancels and waits for the workers, and clears all state. One lock guards Start,
 * EnqueueSessionsPurge and Stop.
 */
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Jobs.Maintenance;
using ZentaNor.DocumentImport.Models;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaNor.DocumentImport.Infrastructure
{
    internal sealed class DocumentImportMaintenanceService : IDocumentImportMaintenanceService
    {
        private readonly PurgeDocumentsConfiguration purgeConfiguration = null;
        private readonly IDocumentImportStorageService storageService = null;
        private readonly IImportJobFactory jobFactory = null;
        private readonly ILogger logger = null;
        private BlockingCollection<MaintenanceJobArguments> maintenanceQueue = null;
        private Task[] workerObjects = null;
        /// <summary>
        /// Holds the ids of sessions that are queued or being purged. Only the keys matter: the
        /// dictionary acts as a set that stops one session being queued twice.
        /// </summary>
        private ConcurrentDictionary<Guid, byte> sessionsInQueue = null;
        /// <summary>
        /// Non-empty only while the service runs, and it is the only user whose purges are
        /// accepted. MaintenanceInProgress uses it as the running flag.
        /// </summary>
        private string activeSessionUserId = null;
        private CancellationTokenSource cancellationSource = null;

        private object syncObject = new object();

        public DocumentImportMaintenanceService(
            PurgeDocumentsConfiguration purgeConfiguration,
            IDocumentImportStorageService storageService,
            IImportJobFactory jobFactory,
            ILogger logger)
        {
            this.purgeConfiguration = Ensure.Any.IsNotNull(purgeConfiguration, nameof(purgeConfiguration));
            this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            this.jobFactory = Ensure.Any.IsNotNull(jobFactory, nameof(jobFactory));
            this.logger = Ensure.Any.IsNotNull(logger, nameof(logger));
        }

        /// <inheritdoc />
        public void Stop()
        {
            logger.Trace("Stopping maintenance service.");

            lock (syncObject)
            {
                if (!MaintenanceInProgress())
                {
                    logger.Warn("Attempting to stop maintenance session failed. Service is not started.");
                    return;
                }

                // CompleteAdding lets the consuming loops end once the queue drains, and Cancel
                // interrupts workers that are waiting. The waits below block the caller, still
                // inside the lock, until every worker returns.
                maintenanceQueue.CompleteAdding();

                cancellationSource.Cancel();

                foreach (var workerObject in workerObjects)
                {
                    workerObject.Wait();
                }

                workerObjects = null;
                maintenanceQueue.Dispose();
                maintenanceQueue = null;
                sessionsInQueue = null;
                cancellationSource?.Dispose();
                cancellationSource = null;
                activeSessionUserId = null;
            }

            logger.Trace("Maintenance service has been stopped.");
        }

        /// <inheritdoc />
        public void EnqueueSessionsPurge(string userId)
        {
            // A null or empty user id is logged and ignored, without taking the lock.
            if (string.IsNullOrEmpty(userId))
            {
                logger.Error("Unable to enqueue sessions purge. User ID is empty.");
                return;
            }

            lock (syncObject)
            {
                // Only the user the service was started for may enqueue. Calls for any other user,
                // or when the service is stopped, are ignored.
                if (!MaintenanceInProgress() || !userId.Equals(activeSessionUserId))
                {
                    logger.Trace($"Unable to enqueue sessions purge. Service is not started for user {userId}.");
                    return;
                }

                logger.Trace($"Trying to enqueue sessions purge for user {userId}");

                // Blocks on the async storage call while holding the lock. It fetches at most
                // GetSessionsBatchSize Done sessions, always starting from the first. Repeated
                // calls can return the same sessions, and Enqueue skips those already queued.
                var finishedSessions = storageService.GetSessionsAsync(
                        userId,
                        s => s.State == SessionState.Done,
                        CancellationToken.None,
                        skip: 0,
                        limit: this.purgeConfiguration.GetSessionsBatchSize)
                    .ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult()
                    .ToList();

                if (!finishedSessions.Any())
                {
                    logger.Trace("No sessions to enqueue.");
                    return;
                }

                foreach (var session in finishedSessions)
                {
                    // Stops enqueuing partway through the batch once cancellation has been
                    // requested.
                    if (cancellationSource.Token.IsCancellationRequested)
                    {
                        return;
                    }

                    Enqueue(session);
                }
            }
        }

        private void Enqueue(DocumentImportSessionEntity session)
        {
            // A session that is already queued or being purged is skipped, so one session never
            // has two concurrent purge jobs.
            if (!sessionsInQueue.TryAdd(session.Id, 0))
            {
                logger.Info($"Unable to enqueue session {session.Id} it is already in progress.");
                return;
            }

            maintenanceQueue.TryAdd(new MaintenanceJobArguments
            {
                UserId = session.UserId,
                ObjectId = session.Id,
                JobType = typeof(PurgeImportSessionJob)
            });

            logger.Trace($"Session {session.Id} enqueued. User {session.UserId}");
        }

        /// <inheritdoc />
        public bool Start(string userId)
        {
            logger.Trace($"Starting maintenance service for user {userId}.");

            lock (syncObject)
            {
                // When the service is already running, this returns true only for the same user. A
                // different user gets false and nothing changes.
                if (MaintenanceInProgress())
                {
                    return activeSessionUserId.Equals(userId);
                }

                cancellationSource = new CancellationTokenSource();

                maintenanceQueue = new BlockingCollection<MaintenanceJobArguments>();
                sessionsInQueue = new ConcurrentDictionary<Guid, byte>();

                // Starts WorkersCount tasks that all consume the same queue; for example, a count
                // of 3 gives three workers. A count of zero starts no workers.
                workerObjects = Enumerable
                    .Repeat(1, this.purgeConfiguration.WorkersCount)
                    .Select(_ => Task.Run(() =>
                    {
                        PurgeFinishedSessions(cancellationSource.Token);
                    }, cancellationSource.Token))
                    .ToArray();

                // This must be set before the first enqueue, because EnqueueSessionsPurge checks
                // it. Calling that method re-enters the lock on the same thread, which a Monitor
                // lock allows.
                activeSessionUserId = userId;
                logger.Trace($"Maintenance service for user {userId} has been started.");

                EnqueueSessionsPurge(userId);

                return true;
            }
        }

        /// <summary>
        /// Worker loop that consumes queued sessions until cancellation. Failures other than
        /// cancellation are logged and consuming resumes.
        /// </summary>
        private void PurgeFinishedSessions(CancellationToken cancellationToken)
        {
            using var scope = ScopeContext.PushNestedState("Purging sessions");

            do
            {
                try
                {
                    // GetConsumingEnumerable blocks until an item arrives or the queue is
                    // completed and empty. Cancelling the token throws OperationCanceledException
                    // from the loop.
                    foreach (var session in maintenanceQueue.GetConsumingEnumerable(cancellationToken))
                    {
                        try
                        {
                            using var sessionScopeNested = ScopeContext.PushNestedState($"Purging session {session.ObjectId}");

                            if (cancellationToken.IsCancellationRequested)
                            {
                                logger.Debug($"Cancel purging session {session.ObjectId}.");
                                return;
                            }

                            // The session id serves as both the session id and the entity id of
                            // the job. The worker's token is passed to the job as an implicit
                            // cancellation reason, so Stop also cancels the job.
                            var job = new EnqueuedImportJobModel(
                                userId: session.UserId,
                                sessionId: session.ObjectId,
                                entityId: session.ObjectId,
                                jobType: typeof(PurgeImportSessionJob),
                                cancellationContext: new JobCancellationContext(new List<ReasonedCancellationToken>
                                {
                                    new ReasonedCancellationToken
                                    {
                                        Reason = Enumerations.CancellationReason.Implicit,
                                        Token = cancellationToken
                                    }
                                }));

                            // Waits for the job on the worker thread, so each worker purges one
                            // session at a time.
                            jobFactory.GetInstance<PurgeImportSessionJob>().ExecuteAsync(job).GetAwaiter().GetResult();
                        }
                        finally
                        {
                            // Removing the id in finally means a session whose purge failed can be
                            // enqueued again by a later EnqueueSessionsPurge call.
                            sessionsInQueue.TryRemove(session.ObjectId, out _);
                        }
                    }
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is ThreadAbortException)
                {
                    // Cancellation ends this worker for good, which Stop's waits rely on.
                    logger.Debug(ex, "Stop purging sessions, it is canceled or aborted.");
                    return;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged, and the outer loop starts consuming again
                    // unless cancellation has been requested.
                    logger.Error(ex, "Failed while purging sessions.");
                }
            } while (!cancellationToken.IsCancellationRequested);
        }

        private bool MaintenanceInProgress()
        {
            return !string.IsNullOrEmpty(activeSessionUserId);
        }
    }
}

/*
 * Buffers telemetry events for one user as JSON in storage and sends them to Splunk in batches
 * through the REST service. Start records the current user, reads how many events are already
 * queued, starts a timer that uploads every TimerInterval, and resends previously failed events
 * once. The Log methods build event objects that Enqueue saves, and reaching QueueThreshold
 * triggers an early upload. A shared lock guards the counter, user id, timer and token source, and
 * Stop cancels the token so a timer tick still in flight sends nothing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using Newtonsoft.Json;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models.SplunkEvents;

namespace ZentaNor.DocumentImport.Infrastructure
{
    internal sealed class SplunkService : ISplunkService, IDisposable
    {
        private readonly SplunkLogsConfiguration configuration;
        private readonly IDocumentImportRestApiService restApiService;
        private readonly IDocumentImportStorageService storageService;
        private readonly IUserInfoProvider userInfoProvider;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        private readonly object syncObject = new object();
        private bool isStarted;
        private string startedForUserId;
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Number of events taken to be queued in storage: seeded from storage in Start, raised by
        /// Enqueue, and lowered by the number of events each Upload fetches.
        /// </summary>
        private volatile int counter;
        private Timer timer;

        public SplunkService(
            IUserInfoProvider userInfoProvider,
            IDocumentImportStorageService storageService,
            IDocumentImportRestApiService restApiService,
            ITaskFactoryHelper taskFactoryHelper,
            SplunkLogsConfiguration configuration)
        {
            this.configuration = Ensure.Any.IsNotNull(configuration, nameof(configuration));
            this.restApiService = Ensure.Any.IsNotNull(restApiService, nameof(restApiService));
            this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            this.userInfoProvider = Ensure.Any.IsNotNull(userInfoProvider, nameof(userInfoProvider));
            this.taskFactoryHelper = Ensure.Any.IsNotNull(taskFactoryHelper, nameof(taskFactoryHelper));
        }

        public void Start()
        {
            CancellationToken cancellationToken;

            lock (this.syncObject)
            {
                // Does nothing when logging is off or already running; a second Start keeps the
                // first user's timer.
                if (!this.configuration.LogToSplunk || this.isStarted)
                {
                    return;
                }

                this.startedForUserId = this.userInfoProvider.GetCurrentUserId();
                // Without a current user the service stays stopped, but startedForUserId is left
                // empty, so Enqueue then accepts events from any user.
                if (string.IsNullOrEmpty(this.startedForUserId))
                {
                    return;
                }
                
                cancellationToken = this.GetCancellationToken();
                this.counter = this.storageService.GetQueuedSplunkEventsCountAsync(this.startedForUserId, cancellationToken).GetAwaiter().GetResult();

                // A backlog already at the threshold makes the first tick fire at once: with
                // threshold 50, 60 queued events give 0 ms, while 10 queued events wait one
                // interval. Later ticks follow every TimerInterval.
                int firstTimerCallbackIntervalMs = this.counter >= this.configuration.QueueThreshold ? 0 : (int)this.configuration.TimerInterval.TotalMilliseconds;
                this.timer = new Timer(_ => this.UploadOnTimer(cancellationToken), null, firstTimerCallbackIntervalMs, (int)this.configuration.TimerInterval.TotalMilliseconds);
                this.isStarted = true;

                // Not awaited; failed events from earlier runs are sent in the background once per
                // Start.
                this.UploadFailedEventsAsync(cancellationToken);
            }
        }

        public async Task LogSessionFinished(DocumentImportSessionEntity importSession, string userId)
        {
            int filesCount = 0;
            int foldersCount = 0;
            int failedFilesCount = 0;
            int cancelledFilesCount = 0;
            long totalSize = 0;
            var failedFolders = new System.Collections.Generic.HashSet<Guid>();
            var sessionEntities = await this.storageService.GetSessionEntitiesAsync(userId, importSession.Id, _ => true, CancellationToken.None).ConfigureAwait(false);
            // Sorting descending on IsFolder visits folders before files, so failedFolders is
            // filled before any file checks its parent.
            foreach (FileSystemEntryEntity entity in sessionEntities.OrderByDescending(i => i.IsFolder))
            {
                // Only top-level entries add to the total size.
                if (entity.ParentId == null)
                {
                    totalSize += entity.Size;
                }

                if (entity.IsFolder)
                {
                    foldersCount++;
                    // A folder counts as failed when it is Failed itself or its direct parent is
                    // already in failedFolders; FoldersCount includes failed folders.
                    if (entity.State != ImportEntryState.Failed
                        && (entity.ParentId == null || !failedFolders.Contains(entity.ParentId.Value)))
                    {
                        continue;
                    }

                    failedFolders.Add(entity.Id);
                }
                else
                {
                    filesCount++;
                    // Canceled files are counted only as cancelled, even inside a failed folder.
                    if (entity.State == ImportEntryState.Canceled)
                    {
                        cancelledFilesCount++;
                        continue;
                    }

                    // Failed and StartedUpload files count as failed, and so does a file in any
                    // other state whose parent folder is in failedFolders.
                    if (entity.State != ImportEntryState.Failed 
                        && entity.State != ImportEntryState.StartedUpload
                        && (entity.ParentId == null || !failedFolders.Contains(entity.ParentId.Value)))
                    {
                        continue;
                    }

                    failedFilesCount++;
                }
            }

            this.Enqueue(userId, new SessionFinished
            {
                SessionId = importSession.Id,
                UserId = userId,
                FilesCount = filesCount,
                FoldersCount = foldersCount,
                FailedFilesCount = failedFilesCount,
                CancelledFilesCount = cancelledFilesCount,
                TotalSize = totalSize,
                Timestamp = DateTime.UtcNow,
            });
        }

        public Task LogSessionUnloaded(DocumentImportSessionEntity importSession, string userId)
        {
            this.Enqueue(userId, new SessionUnloaded
            {
                SessionId = importSession.Id,
                UserId = userId,
                Timestamp = DateTime.UtcNow,
            });

            return Task.CompletedTask;
        }

        public Task LogSessionRestored(DocumentImportSessionEntity importSession, string userId)
        {
            this.Enqueue(userId, new SessionRestored
            {
                SessionId = importSession.Id,
                UserId = userId,
                Timestamp = DateTime.UtcNow,
            });

            return Task.CompletedTask;
        }

        public async Task LogSessionStarted(DocumentImportSessionEntity importSession, string userId)
        {
            int filesCount = 0;
            int foldersCount = 0;
            long totalSize = 0;
            var sessionEntities = await this.storageService.GetSessionEntitiesAsync(userId, importSession.Id, _ => true, CancellationToken.None).ConfigureAwait(false);
            foreach (var entity in sessionEntities)
            {
                if (entity.ParentId == null)
                {
                    totalSize += entity.Size;
                }

                if (entity.IsFolder)
                {
                    foldersCount++;
                }
                else
                {
                    filesCount++;
                }
            }

            this.Enqueue(userId, new SessionStarted
            {
                SessionId = importSession.Id,
                UserId = userId,
                FilesCount = filesCount,
                FoldersCount = foldersCount,
                TotalSize = totalSize,
                Timestamp = DateTime.UtcNow,
            });
        }

        /// <summary>
        /// With uploadEventsInQueue, queued events are sent and awaited while the lock is held,
        /// before the token is cancelled. The token source is then cancelled and cleared so
        /// GetCancellationToken makes a new one later.
        /// </summary>
        public void Stop(bool uploadEventsInQueue)
        {
            lock (this.syncObject)
            {
                if (!this.isStarted)
                {
                    return;
                }

                if (uploadEventsInQueue)
                {
                    this.Upload(this.GetCancellationToken()).GetAwaiter().GetResult();
                }

                this.timer?.Dispose();
                this.timer = null;

                this.cancellationTokenSource?.Cancel();
                this.cancellationTokenSource = null;

                this.isStarted = false;
            }
        }

        private void Enqueue(string userId, object eventObject)
        {
            lock (this.syncObject)
            {
                // Once Start has recorded a user, events for any other user id are dropped without
                // being saved.
                if (!string.IsNullOrEmpty(this.startedForUserId) && !string.Equals(userId, this.startedForUserId))
                {
                    return;
                }

                this.storageService.SaveQueuedSplunkEventAsync(new SplunkLogEntity
                {
                    SerializedLog = JsonConvert.SerializeObject(eventObject),
                    UserId = userId,
                }, CancellationToken.None).GetAwaiter().GetResult();

                // Reaching the threshold while started begins an upload without waiting for it:
                // with threshold 50 and counter 49, the next event makes 50, and Upload then
                // subtracts the number of events it fetched. The lock is re-entrant, so Upload's
                // own lock does not block.
                if (Interlocked.Increment(ref this.counter) >= this.configuration.QueueThreshold && this.isStarted)
                {
                    this.Upload(this.GetCancellationToken());
                }
            }
        }

        /// <summary>
        /// Exceptions are swallowed so a failed tick does not escape the timer callback; the next
        /// tick tries again.
        /// </summary>
        private void UploadOnTimer(CancellationToken cancellationToken)
        {
            try
            {
                this.Upload(cancellationToken).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
            }
        }

        private Task Upload(CancellationToken cancellationToken)
        {
            Task task;
            lock (this.syncObject)
            {
                // Ticks or calls arriving after Stop cancelled this token send nothing.
                if (cancellationToken.IsCancellationRequested)
                {
                    return Task.CompletedTask;
                }

                // Fetched events are counted off before the upload finishes; UploadAsync runs in
                // the background, so the lock is released without waiting on the network.
                var events = this.storageService.PopQueuedSplunkEventsAsync(this.startedForUserId, cancellationToken).GetAwaiter().GetResult().ToList();
                task = this.UploadAsync(events, true, cancellationToken);
                Interlocked.Add(ref this.counter, -events.Count);
            }

            return task;
        }

        /// <summary>
        /// Passes saveFailedEvents as false, so events that fail again are not stored as failed a
        /// second time.
        /// </summary>
        private Task UploadFailedEventsAsync(CancellationToken cancellationToken)
        {
            Task task;
            lock (this.syncObject)
            {
                var failedEvents = this.storageService.PopFailedSplunkEventsAsync(this.startedForUserId, cancellationToken).GetAwaiter().GetResult().ToList();
                task = this.UploadAsync(failedEvents, false, cancellationToken);
            }

            return task;
        }

        /// <summary>
        /// Runs on the task factory helper, and a null or empty list sends nothing. When
        /// LogToSplunk returns false and saveFailedEvents is set, the batch is handed to storage as
        /// failed events without waiting for the save.
        /// </summary>
        private Task UploadAsync(System.Collections.Generic.List<SplunkLogEntity> events, bool saveFailedEvents, CancellationToken cancellationToken)
        {
            return this.taskFactoryHelper.StartNew(() =>
            {
                if (events?.Any() == true)
                {
                    bool restApiResult = this.restApiService
                        .LogToSplunk(events.Select(e => e.SerializedLog).ToList(), cancellationToken)
                        .GetAwaiter().GetResult();
                    if (saveFailedEvents && !restApiResult)
                    {
                        this.storageService
                            .SaveFailedSplunkEventAsync(events, CancellationToken.None);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Creates the token source lazily, so after Stop clears it the next caller gets a fresh,
        /// uncancelled token while tokens handed out earlier stay cancelled.
        /// </summary>
        private CancellationToken GetCancellationToken()
        {
            lock (this.syncObject)
            {
                if (this.cancellationTokenSource == null)
                {
                    this.cancellationTokenSource = new CancellationTokenSource();
                }

                return this.cancellationTokenSource.Token;
            }
        }

        /// <summary>
        /// Cancels and releases the timer without taking the lock and without uploading queued
        /// events.
        /// </summary>
        public void Dispose()
        {
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = null;
            this.timer?.Dispose();
            this.timer = null;
        }
    }
}

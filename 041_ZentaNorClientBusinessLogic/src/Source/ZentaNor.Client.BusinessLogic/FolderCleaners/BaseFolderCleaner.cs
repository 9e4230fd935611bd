/*
 * Runs one cleanup pass over a folder at a time on an Rx scheduler. Start records the folder, user
 * and cancellation token, then books a pass right away. Each subclass pass ends by calling
 * StartRemoveFilesByTimer to book the next one. The single pending timer sits in a
 * SerialDisposable, and its due time is kept so that, without restart, a pass can only be moved
 * earlier. After Stop, or before Start, the timer holder is null, so rescheduling does nothing.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    public abstract class BaseFolderCleaner : IFolderCleaner
    {
        private readonly IScheduler asyncSchedulerInstance;
        private readonly IFolderCleaningSettings folderCleaningSettings;
        /// <summary>
        /// Serializes rescheduling, which can come both from callers and from the end of a pass
        /// running on the scheduler.
        /// </summary>
        private readonly object timerLock = new object();
        private SerialDisposable removeExpiredFilesTimer;
        /// <summary>
        /// DateTimeOffset.MaxValue means no pass is pending; otherwise it is the time the pending
        /// timer fires.
        /// </summary>
        private DateTimeOffset removeExpiredFilesDueTime;
        private string folderPath;
        private CancellationToken cancellationToken;

        protected string CurrentUserId { get; private set; }

        protected abstract void RemoveExpiredFiles(CancellationToken token, string folderPath);

        public BaseFolderCleaner(IFolderCleaningSettings folderCleaningSettings, IScheduler asyncSchedulerInstance)
        {
            this.folderCleaningSettings = folderCleaningSettings;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.removeExpiredFilesDueTime = DateTimeOffset.MaxValue;
        }

        public void Start(string folderPath, string userId, CancellationToken cancellationToken)
        {
            this.folderPath = folderPath;
            this.cancellationToken = cancellationToken;
            CurrentUserId = userId;
            removeExpiredFilesTimer = new SerialDisposable();
            StartRemoveFilesByTimer(DateTime.Now, true);
        }

        public void Stop()
        {
            if (removeExpiredFilesTimer != null)
            {
                removeExpiredFilesTimer.Dispose();
                removeExpiredFilesTimer = null;
                removeExpiredFilesDueTime = DateTimeOffset.MaxValue;
            }
        }

        public void StartRemoveFilesByTimer(DateTime dueTimeLocal, bool restart)
        {
            lock (timerLock)
            {
                // A cancelled token or DateTime.MaxValue, meaning there is nothing left to wait
                // for, drops the pending timer through NullCheck and marks nothing as scheduled.
                if (cancellationToken.IsCancellationRequested || dueTimeLocal == DateTime.MaxValue)
                {
                    removeExpiredFilesTimer.NullCheck(timer => timer.Disposable = null, default(IDisposable));
                    removeExpiredFilesDueTime = DateTimeOffset.MaxValue;
                    return;
                }

                // A due time in the past becomes now, and ExpirationCheckInterval seconds are then
                // added, so a request for 10:00 with an interval of 60 fires at 10:01.
                var dueTime = dueTimeLocal < DateTime.Now ? DateTimeOffset.UtcNow : new DateTimeOffset(dueTimeLocal);
                var futureDueTime = dueTime.AddSeconds(folderCleaningSettings.ExpirationCheckInterval);

                // Without restart, a new time wins only if it is earlier: with 10:05 pending, a
                // request landing at 10:02 reschedules, while 10:08 is ignored.
                if (restart || futureDueTime < this.removeExpiredFilesDueTime)
                {
                    if (removeExpiredFilesTimer == null)
                    {
                        return;
                    }

                    removeExpiredFilesDueTime = futureDueTime;
                    // Assigning to the SerialDisposable disposes the previous timer subscription.
                    // The callback reads the token and folder fields when it fires, not when it is
                    // scheduled.
                    removeExpiredFilesTimer.Disposable = Observable
                        .Timer(removeExpiredFilesDueTime, asyncSchedulerInstance)
                        .Subscribe(_ => RemoveExpiredFiles(cancellationToken, folderPath));
                }
            }
        }
    }
}

/*
 * Turns batches of file system change notifications into push actions for the sync queue. Each
 * batch drops changes the sync client made itself and groups the rest by parent folder. A folder's
 * changes are enqueued directly, unless one has a short path name; then the folder goes to a
 * background loop that rescans it through the local changes tracker. The subscription and the loop
 * share one cancellation token, so StopProcessing ends both. The pending folder set is guarded by
 * a semaphore and signalled by a reset event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class DirectoryChangeHandler : IDirectoryChangeHandler
    {
        private readonly IPushSynchronizer pushSynchronizer;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IUserAdapter userAdapter;
        private readonly INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager;
        private readonly ILocalChangesTracker localChangesTracker;
        /// <summary>
        /// A set, so a folder reported several times before the loop reaches it is rescanned once.
        /// </summary>
        private readonly HashSet<string> foldersToDetectContentChanges;
        /// <summary>
        /// Guards the set together with the event's reset, so an Add followed by Set cannot be lost
        /// to a concurrent Reset.
        /// </summary>
        private readonly SemaphoreSlim manageFoldersToDetectContentChangesLock;
        private readonly ManualResetEventSlim folderToDetectContentChangesAvailable;
        /// <summary>
        /// Serializes StartProcessing and StopProcessing; the flag is checked before and inside the
        /// lock so repeated calls return early.
        /// </summary>
        private readonly object lockObject = new object();
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        private Task detectFoldersContentChangesProcessingTask;

        public DirectoryChangeHandler(IPushSynchronizer pushSynchronizer,
            IExceptionLogger exceptionLogger,
            IUserAdapter userAdapter,
            INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager,
            ILocalChangesTracker localChangesTracker)
        {
            this.pushSynchronizer = pushSynchronizer;
            this.exceptionLogger = exceptionLogger;
            this.userAdapter = userAdapter;
            this.ndSyncRegisteredFileSystemOperationsManager = ndSyncRegisteredFileSystemOperationsManager;
            this.localChangesTracker = localChangesTracker;
            IsChangeHandlerTurnedOn = false;
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
            foldersToDetectContentChanges = new HashSet<string>();
            manageFoldersToDetectContentChangesLock = new SemaphoreSlim(1, 1);
            folderToDetectContentChangesAvailable = new ManualResetEventSlim();
        }

        public bool IsChangeHandlerTurnedOn { get; private set; }

        /// <summary>
        /// Disposing the result restarts handling with the given stream even if handling was
        /// already off before this call.
        /// </summary>
        public IDisposable SuppressHandlingChanges(IObservable<IList<FileSystemItemChangeInfoBase>> fileSystemChangesObservable)
        {
            StopProcessing();
            return Disposable.Create(() =>
            {
                StartProcessing(fileSystemChangesObservable);
            });
        }

        public void StartProcessing(IObservable<IList<FileSystemItemChangeInfoBase>> fileSystemChangesObservable)
        {
            if (IsChangeHandlerTurnedOn)
            {
                return;
            }

            lock (lockObject)
            {
                if (IsChangeHandlerTurnedOn)
                {
                    return;
                }

                // Waits for any earlier loop, already cancelled, so it stops touching the set and
                // old token before they are replaced.
                detectFoldersContentChangesProcessingTask?.Wait();
                cancellationTokenSource.Dispose();
                cancellationTokenSource = new CancellationTokenSource();
                cancellationToken = cancellationTokenSource.Token;
                // The token ends this subscription on StopProcessing; stream errors are logged,
                // not rethrown.
                fileSystemChangesObservable.Subscribe(HandleFileSystemChanges, ex => exceptionLogger.Log(ex, false, false), cancellationToken);

                foldersToDetectContentChanges.Clear();
                detectFoldersContentChangesProcessingTask = Task.Run(() => ProcessFoldersToDetectContentChanges());

                IsChangeHandlerTurnedOn = true;
            }
        }

        public void StopProcessing()
        {
            if (!IsChangeHandlerTurnedOn)
            {
                return;
            }

            lock (lockObject)
            {
                if (!IsChangeHandlerTurnedOn)
                {
                    return;
                }

                // Cancelling ends the subscription and makes the loop's waits throw; the old task
                // is awaited only on the next start.
                cancellationTokenSource.Cancel();

                IsChangeHandlerTurnedOn = false;
            }
        }

        /// <summary>
        /// Expired registered operations are purged first, so the check for changes made by the
        /// sync client sees current entries. If any folder fails, the exception is logged and the
        /// batch's remaining folders are not handled.
        /// </summary>
        private void HandleFileSystemChanges(IList<FileSystemItemChangeInfoBase> fileSystemChanges)
        {
            try
            {
                ndSyncRegisteredFileSystemOperationsManager.RemoveExpiredRegisteredFileSystemOperations();
                IEnumerable<IGrouping<string, FileSystemItemChangeInfoBase>> fileSystemChangesPerFolder = fileSystemChanges
                    .Where(fileSystemChange => !fileSystemChange.CheckIfFileSystemChangeDoneByNdSync())
                    .GroupBy(fileSystemChange => fileSystemChange.ParentFolderRelativePath);
                foreach (IGrouping<string, FileSystemItemChangeInfoBase> fileSystemChangesInFolder in fileSystemChangesPerFolder)
                {
                    HandleFileSystemChangesInFolder(fileSystemChangesInFolder.Key, fileSystemChangesInFolder.ToList());
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex, true, false);
            }
        }

        /// <summary>
        /// One short path name among a folder's changes sends the whole folder to a rescan, and
        /// none of its changes is pushed individually.
        /// </summary>
        private void HandleFileSystemChangesInFolder(string folderRelativePath, ICollection<FileSystemItemChangeInfoBase> fileSystemChangesInFolder)
        {
            if (fileSystemChangesInFolder.Any(change => change.CheckIfItemHasShortPathName()))
            {
                AddFolderToDetectContentChanges(folderRelativePath);
            }
            else
            {
                EnqueueToPushQueue(fileSystemChangesInFolder);
            }
        }

        /// <summary>
        /// With no logged-in user the changes are dropped, since each push action needs the user
        /// id.
        /// </summary>
        private void EnqueueToPushQueue(IEnumerable<FileSystemItemChangeInfoBase> fileSystemItemChanges)
        {
            string currentUserId = userAdapter.GetLoggedInUserId();
            if (string.IsNullOrWhiteSpace(currentUserId))
            {
                return;
            }

            IEnumerable<PushActionInfo> pushActionsInfo = fileSystemItemChanges
                .Select(fileSystemItemChange => fileSystemItemChange.ToPushActionInfo(currentUserId));
            EnqueueToPushQueue(pushActionsInfo);
        }

        private void EnqueueToPushQueue(IEnumerable<PushActionInfo> pushActionsInfo)
        {
            pushSynchronizer.Enqueue(pushActionsInfo);
        }

        /// <summary>
        /// The event is signalled only when the folder is new to the set.
        /// </summary>
        private void AddFolderToDetectContentChanges(string folderRelativePath)
        {
            manageFoldersToDetectContentChangesLock.Wait(cancellationToken);
            try
            {
                if (foldersToDetectContentChanges.Add(folderRelativePath))
                {
                    folderToDetectContentChangesAvailable.Set();
                }
            }
            finally
            {
                manageFoldersToDetectContentChangesLock.Release();
            }
        }

        /// <summary>
        /// Each pass takes one folder, asks the tracker for its content changes and enqueues them.
        /// Cancellation arrives as an exception and is not logged. Any other exception is logged
        /// and also ends the loop until the next StartProcessing.
        /// </summary>
        private void ProcessFoldersToDetectContentChanges()
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    folderToDetectContentChangesAvailable.Wait(cancellationToken);
                    string folderRelativePath = GetFolderToDetectContentChanges();
                    if (string.IsNullOrWhiteSpace(folderRelativePath))
                    {
                        folderToDetectContentChangesAvailable.Wait(cancellationToken);
                    }
                    else
                    {
                        IEnumerable<PushActionInfo> folderChanges = localChangesTracker.DetectFolderContentChanges(folderRelativePath, cancellationToken);
                        EnqueueToPushQueue(folderChanges);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!ex.IsCancellationException())
                {
                    exceptionLogger.Log(ex, true, false);
                }
            }
        }

        /// <summary>
        /// Removes and returns an arbitrary pending folder. When the set is empty it resets the
        /// event and returns null, so the loop blocks until a folder is added again.
        /// </summary>
        private string GetFolderToDetectContentChanges()
        {
            manageFoldersToDetectContentChangesLock.Wait(cancellationToken);
            try
            {
                string folderToDetectContentChanges = foldersToDetectContentChanges.FirstOrDefault();
                if (folderToDetectContentChanges != null)
                {
                    foldersToDetectContentChanges.Remove(folderToDetectContentChanges);
                }
                else
                {
                    folderToDetectContentChangesAvailable.Reset();
                }
                return folderToDetectContentChanges;
            }
            finally
            {
                manageFoldersToDetectContentChangesLock.Release();
            }
        }
    }
}

/*
 * Watches the sync root folder and its whole subtree for file creations, name changes and
 * last-write changes through the Win32 ReadDirectoryChangesW call, and publishes each batch as an
 * observable. StartWatching makes sure a hidden marker file exists in the root, then runs Watch on
 * a background task. Watch blocks on each read, parses the returned records and pushes them into a
 * ReplaySubject. FileSystemChanges maps every batch to factory-built change objects and pairs
 * rename records. StopWatching cancels the token, rewrites the marker file so the blocked read
 * returns, and waits on an event that Watch sets when it exits.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using Microsoft.Win32.SafeHandles;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.SyncClient.Common.Helpers;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Factories;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using SyncFileAttributes = System.IO.FileAttributes;

    /// <summary>
    /// Used <see cref="https://learn.microsoft.com/en-us/windows/win32/api/fileapi/nf-fileapi-readdirectorychangesw"/> as main API functionality.
    /// </summary>
    public class DirectoryChangeWatcher : IDirectoryChangeWatcher
    {
        private readonly IDirectoryAccessManager directoryAccessManager;
        private readonly IFileSystemChangeFactory fileSystemChangeFactory;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IActionLogger actionLogger;

        /// <summary>
        /// Serializes StartWatching and StopWatching. Both check IsWatcherTurnedOn again inside the
        /// lock, because the unlocked check can race with another caller.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Watch sets this when its loop ends by cancellation or by error, and StopWatching blocks
        /// on it until the background task has left the read loop.
        /// </summary>
        private readonly AutoResetEvent watcherStoppedResetEvent;

        /// <summary>
        /// Name of the hidden marker file kept in the sync root; writing to it is how StopWatching
        /// wakes the blocked read.
        /// </summary>
        private const string WatcherFileName = "info.nd";
        /// <summary>
        /// Set in the constructor to 64 * 1024 * 2 = 131072 bytes, and allocated at this size for
        /// every read.
        /// </summary>
        private readonly int bufferSize;
        private readonly string ndSyncFolderPath;
        private readonly string pathToHiddenFile;
        private readonly TaskCreationOptions taskCreationOptions;
        private readonly TaskScheduler taskScheduler;

        /// <summary>
        /// Watch replaces the source and its token after a cancelled run, so a later StartWatching
        /// passes an uncancelled token to the new task.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        /// <summary>
        /// Unmanaged buffer for the current read. It is allocated at the top of each loop pass and
        /// freed at its end, or by FreeResources when the loop leaves part way through.
        /// </summary>
        private IntPtr buffer;
        /// <summary>
        /// Replaced on every StartWatching after the old one is disposed, completed on a cancelled
        /// stop and faulted on an error. As a replay subject it hands every batch of the current
        /// run to subscribers that join late.
        /// </summary>
        private ReplaySubject<IList<NativeMethods.FILE_NOTIFY_INFORMATION>> fileSystemChanges;

        // RDC method description:
        // https://msdn.microsoft.com/en-us/library/windows/desktop/aa365465(v=vs.85).aspx >> Retrieving the Directory Change Notification

        // Buffer size will be proportional to the number of files being modified (if too small -> notification changes may be lost)
        // Network buffer max size is 64kb (https://msdn.microsoft.com/en-us/library/windows/desktop/aa365465(v=vs.85).aspx)
        private const int MaximumBufferSizeForNetworkDrive = 64 * 1024;

        public DirectoryChangeWatcher(
            IDirectoryAccessManager directoryAccessManager,
            IPathHelper pathHelper,
            IFileSystemChangeFactory fileSystemChangeFactory,
            IExceptionLogger exceptionLogger,
            IActionLogger actionLogger)
        {
            this.directoryAccessManager = directoryAccessManager;
            this.fileSystemChangeFactory = fileSystemChangeFactory;
            this.exceptionLogger = exceptionLogger;
            this.actionLogger = actionLogger;

            // The buffer in memory must be aligned on a DWORD boundary and the buffer length is at most 64 KB for a network connection.
            // Use 2 time of maximum network buffer size otherwise operation failed on Windows 7 (32-bit and 64-bit).
            bufferSize = MaximumBufferSizeForNetworkDrive * 2;

            buffer = IntPtr.Zero;
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = this.cancellationTokenSource.Token;
            watcherStoppedResetEvent = new AutoResetEvent(false);

            taskCreationOptions = TaskCreationOptions.None;
            taskScheduler = TaskScheduler.Default;

            // The watched directory and the marker path are read once here, so a later change to
            // the helper's root path has no effect on this instance.
            ndSyncFolderPath = pathHelper.NdSyncRootFolderPath;
            pathToHiddenFile = Path.Combine(ndSyncFolderPath, WatcherFileName);
            fileSystemChanges = new ReplaySubject<IList<NativeMethods.FILE_NOTIFY_INFORMATION>>();
        }

        /// <summary>
        /// The subject field is read each time this property is accessed, so a subscription made
        /// before StartWatching stays on the old subject, which StartWatching disposes. The
        /// conversion runs separately for each subscriber.
        /// </summary>
        public IObservable<IList<FileSystemItemChangeInfoBase>> FileSystemChanges => fileSystemChanges
            .Select(ToFileSystemItemChanges);

        public bool IsWatcherTurnedOn { get; private set; }

        public void StartWatching()
        {
            // Unlocked fast path; the same check is repeated under the lock.
            if (IsWatcherTurnedOn)
            {
                return;
            }

            lock (lockObject)
            {
                if (IsWatcherTurnedOn)
                {
                    return;
                }

                // The marker file is created only when it is missing, and the directory is
                // unlocked around the write and locked again afterwards.
                if (!File.Exists(pathToHiddenFile))
                {
                    directoryAccessManager.UnlockDirectory(ndSyncFolderPath);

                    File.Create(pathToHiddenFile).Dispose();
                    File.SetAttributes(pathToHiddenFile, SyncFileAttributes.Hidden);

                    directoryAccessManager.LockDirectory(ndSyncFolderPath);
                }

                // A new subject per run means batches from an earlier run are not replayed to new
                // subscribers.
                fileSystemChanges.Dispose();
                fileSystemChanges = new ReplaySubject<IList<NativeMethods.FILE_NOTIFY_INFORMATION>>();

                IsWatcherTurnedOn = true;

                actionLogger.Log(ActionTextHelper.DirectoryChangeWatcherEnabledMessage);

                // Clearing the event first means StopWatching waits for this run's task, not for a
                // signal left by an earlier run that ended on an error.
                watcherStoppedResetEvent.Reset();
                // StartWatching returns without waiting for the directory handle to open, so a
                // failure there reaches subscribers as OnError instead of being thrown here.
                Task.Factory.StartNew(Watch, cancellationToken, taskCreationOptions, taskScheduler);
            }
        }

        public void StopWatching()
        {
            if (!IsWatcherTurnedOn)
            {
                return;
            }

            lock (lockObject)
            {
                if (!IsWatcherTurnedOn)
                {
                    return;
                }

                // Cancelling alone does not interrupt the blocking read; Watch checks the token
                // only after ReadDirectoryChangesW returns.
                cancellationTokenSource.Cancel();

                // Rewriting the marker file is a last-write change inside the watched tree, so the
                // blocked read returns and Watch sees the cancellation. The Hidden flag is cleared
                // around the write and set again afterwards.
                if (File.Exists(pathToHiddenFile))
                {
                    directoryAccessManager.UnlockDirectory(ndSyncFolderPath);

                    var fileInfo = new FileInfo(pathToHiddenFile);
                    fileInfo.Attributes &= ~SyncFileAttributes.Hidden;

                    File.WriteAllText(pathToHiddenFile, DateTime.UtcNow.ToString());
                    fileInfo.Attributes |= SyncFileAttributes.Hidden;

                    directoryAccessManager.LockDirectory(ndSyncFolderPath);

                    // Blocks until Watch sets the event. When the marker file is absent, no
                    // wake-up write happens and no wait is made.
                    watcherStoppedResetEvent.WaitOne();
                }

                actionLogger.Log(ActionTextHelper.DirectoryChangeWatcherDisabledMessage);
            }
        }

        // More information about FILE_NOTIFY_INFORMATION (https://msdn.microsoft.com/en-us/library/windows/desktop/aa365465(v=vs.85).aspx)
        // Description of ReadDirectoryChangesW (https://msdn.microsoft.com/en-us/library/windows/desktop/aa365465(v=vs.85).aspx)
        private void Watch()
        {
            // Runs on the background task for the whole session. It opens the sync root as a
            // directory handle, then loops: allocate the buffer, block in a synchronous read with
            // no overlapped structure or completion routine, stop if cancellation was requested,
            // and otherwise walk the returned records into a list and publish it. The loop ends
            // only by return after cancellation or by an exception. Either way IsWatcherTurnedOn
            // is cleared, the subject is completed or faulted, and the stopped event is set.
            try
            {
                // FILE_FLAG_BACKUP_SEMANTICS lets CreateFile open a directory instead of a file,
                // and the using block closes the handle when the loop exits.
                using (SafeFileHandle directoryHandle = NativeMethods.CreateFile(ndSyncFolderPath,
                    1,
                    7,
                    IntPtr.Zero,
                    3,
                    NativeMethods.FILE_FLAG_BACKUP_SEMANTICS,
                    IntPtr.Zero))
                {
                    if (directoryHandle.IsInvalid)
                    {
                        // The parameterless Win32Exception takes the last Win32 error, and the
                        // catch below passes it to subscribers through OnError.
                        throw new Win32Exception();
                    }

                    while (true)
                    {
                        // Allocate the buffer in memory
                        buffer = Marshal.AllocHGlobal(bufferSize);

                        // The true argument watches the whole subtree, and the filter covers
                        // creations, name changes and last-write changes. Without an overlapped
                        // structure the call returns only when changes arrive or it fails.
                        if (!NativeMethods.ReadDirectoryChangesW(directoryHandle,
                            buffer,
                            (uint)bufferSize,
                            true,
                            NativeMethods.FILE_NOTIFY_CHANGE.CREATION | NativeMethods.FILE_NOTIFY_CHANGE.FILE_NAME | NativeMethods.FILE_NOTIFY_CHANGE.LAST_WRITE,
                            out var bytesReturned,
                            IntPtr.Zero,
                            null))
                        {
                            int error = Marshal.GetLastWin32Error();

                            throw new Exception($"ReadDirectoryChangesW function threw error with code: {error}.");
                        }

                        // The check comes after the read returns, so a batch read in the same pass
                        // as the cancellation is dropped without being published.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            cancellationTokenSource.Dispose();
                            cancellationTokenSource = new CancellationTokenSource();
                            cancellationToken = cancellationTokenSource.Token;

                            IsWatcherTurnedOn = false;

                            fileSystemChanges.OnCompleted();
                            watcherStoppedResetEvent.Set();

                            return;
                        }

                        // Each record's NextEntryOffset is the byte distance from that record to
                        // the next one, and 0 marks the last. For example, offsets 40 and then 0
                        // give two entries, the second read at buffer + 40.
                        if (bytesReturned != 0)
                        {
                            // Cast IntPtr to a more readable type
                            var changes = new List<NativeMethods.FILE_NOTIFY_INFORMATION>();

                            // Marshal IntPtr to a more readable type
                            NativeMethods.FILE_NOTIFY_INFORMATION currentEntry;
                            var currentPointer = buffer;

                            // Go through changes
                            do
                            {
                                currentEntry = (NativeMethods.FILE_NOTIFY_INFORMATION)Marshal.PtrToStructure(currentPointer, typeof(NativeMethods.FILE_NOTIFY_INFORMATION));
                                changes.Add(currentEntry);
                                currentPointer = new IntPtr(currentPointer.ToInt64() + currentEntry.NextEntryOffset);
                            }
                            while (currentEntry.NextEntryOffset != 0);

                            // Notifying about file system changes
                            fileSystemChanges.OnNext(changes);
                        }
                        else
                        {
                            // This situation could not be real, but could be if "the buffer was too small to record all results"
                            var description = "ReadDirectoryChangesW function returned zero bytes. The buffer was either too large for the system to allocate or too small to provide " +
                                "detailed information on all the changes that occurred in the directory or subtree.";

                            // Logged, and the loop goes on; no batch is published for this pass.
                            exceptionLogger.Log(new ArgumentException(description), true);
                        }

                        // Zeroing the pointer after freeing it stops FreeResources from freeing
                        // the same block a second time.
                        Marshal.FreeHGlobal(buffer);
                        buffer = IntPtr.Zero;
                    }
                }
            }
            catch (Exception error)
            {
                // The token source is replaced only when cancellation was requested; an error on
                // an uncancelled run keeps the existing source.
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationTokenSource.Dispose();
                    cancellationTokenSource = new CancellationTokenSource();
                    cancellationToken = cancellationTokenSource.Token;
                }

                IsWatcherTurnedOn = false;
                // Subscribers receive the exception, which ends this run's subject; the next
                // StartWatching creates a new one.
                fileSystemChanges.OnError(error);
                watcherStoppedResetEvent.Set();
            }
            finally
            {
                FreeResources();
            }
        }

        /// <summary>
        /// Frees a buffer left allocated when the loop exits part way through a pass; a zero
        /// pointer means it was already freed.
        /// </summary>
        private void FreeResources()
        {
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Turns one raw batch into change objects, in order. A non-rename record becomes one
        /// change, and a rename record is paired with the record after it to make one change.
        /// Example: [create A, old-name B, new-name C, write D] gives three changes: A, B renamed
        /// to C, and D. A rename record in the last position is dropped, and if the next record is
        /// not a rename, both are dropped. If building one change fails, the error is logged and
        /// the loop moves to the next record.
        /// </summary>
        private IList<FileSystemItemChangeInfoBase> ToFileSystemItemChanges(IList<NativeMethods.FILE_NOTIFY_INFORMATION> fileSystemChanges)
        {
            var fileSystemItemChanges = new List<FileSystemItemChangeInfoBase>();

            for (var i = 0; i < fileSystemChanges.Count; i++)
            {
                try
                {
                    var fileSystemChange = fileSystemChanges[i];
                    var isRenameFileSystemChangeStarted = CheckIfRenameFileSystemChange(fileSystemChange);

                    if (!isRenameFileSystemChangeStarted)
                    {
                        fileSystemItemChanges.Add(fileSystemChangeFactory.CreateFileSystemChange(fileSystemChange));
                        continue;
                    }

                    // Go to the next element after "oldName FILE_NOTIFY_CHANGE"
                    i++;

                    if (i >= fileSystemChanges.Count)
                    {
                        break;
                    }

                    // "newName FILE_NOTIFY_CHANGE"
                    var secondFileSystemChange = fileSystemChanges[i];
                    var secondFileSystemChangeIsRenameFileSystemChange = CheckIfRenameFileSystemChange(secondFileSystemChange);

                    if (!secondFileSystemChangeIsRenameFileSystemChange)
                    {
                        // For now files's moving into RootSyncFolder isn't supported.
                        continue;
                    }

                    var fileSystemItemChange = fileSystemChangeFactory.CreateFileSystemChange(fileSystemChange, secondFileSystemChange);
                    fileSystemItemChanges.Add(fileSystemItemChange);
                }
                catch (Exception exception)
                {
                    exceptionLogger.Log(exception, true);
                }
            }

            return fileSystemItemChanges;
        }

        /// <summary>
        /// True when Action equals either the old-name or the new-name value, so the pairing in
        /// ToFileSystemItemChanges depends on the two records arriving next to each other and in
        /// order.
        /// </summary>
        private bool CheckIfRenameFileSystemChange(NativeMethods.FILE_NOTIFY_INFORMATION fileSystemChange)
        {
            return fileSystemChange.Action == (uint)NativeMethods.FILE_NOTIFY_CHANGE.RENAME_OLD_NAME
                || fileSystemChange.Action == (uint)NativeMethods.FILE_NOTIFY_CHANGE.RENAME_NEW_NAME;
        }
    }
}

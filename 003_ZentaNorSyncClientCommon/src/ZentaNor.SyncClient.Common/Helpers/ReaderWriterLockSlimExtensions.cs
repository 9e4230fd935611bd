/*
 * Turns entering a read or write lock into an IDisposable, so a using block releases the lock when
 * it ends.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Helpers
{
    public static class ReaderWriterLockSlimExtensions
    {
        public static IDisposable GetReadLock(this ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterReadLock();
            // The lock is entered before the disposable is created, so if entering throws, nothing
            // is exited.
            return Disposable.Create(readerWriterLock.ExitReadLock);
        }

        public static IDisposable GetWriteLock(this ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterWriteLock();
            return Disposable.Create(readerWriterLock.ExitWriteLock);
        }
    }
}

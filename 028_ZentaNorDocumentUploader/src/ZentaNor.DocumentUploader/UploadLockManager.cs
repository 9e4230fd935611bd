/*
 * Keeps one single-slot semaphore per content source id, created on first use and kept for the
 * life of the manager; LockAsync waits for that slot and returns a Releaser that frees it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentUploader.Interfaces;

namespace ZentaNor.DocumentUploader
{
    public class UploadLockManager : IUploadLockManager
    {
        private readonly ConcurrentDictionary<string, SemaphoreSlim> locks = new ConcurrentDictionary<string, SemaphoreSlim>();

        public async Task<IDisposable> LockAsync(string contentSourceId, CancellationToken cancellationToken)
        {
            var contentLock = locks.GetOrAdd(contentSourceId, _ => new SemaphoreSlim(1, 1));
            await contentLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new Releaser(contentLock);
        }

        private sealed class Releaser : IDisposable
        {
            private SemaphoreSlim contentLock;

            public Releaser(SemaphoreSlim contentLock)
            {
                this.contentLock = contentLock;
            }

            public void Dispose()
            {
                // Exchanging the field with null makes a second Dispose do nothing, so one lock is
                // never released twice.
                Interlocked.Exchange(ref contentLock, null)?.Release();
            }
        }
    }
}

/*
 * Controls the import run for a user: start, stop, cancel, job queueing and a shared cancellation
 * source. It also locks entities by id, with the Try methods reporting success as a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.Models;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IImportManager
    {
        bool IsStarted { get; }

        void Start(string userId);

        void Stop();

        void CancelActiveSessionOperations();

        Task<bool> CancelAsync(string userId);

        void Enqueue(EnqueuedImportJobModel entry);

        CancellationTokenSource GetSessionCancellationSource();

        bool TryLockEntity(Guid entityId);

        bool TryReleaseEntity(Guid entityId);
    }
}

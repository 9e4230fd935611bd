using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaNor.DocumentUploader.Interfaces
{
    /// <summary>
    /// Lets one upload at a time run for one content source.
    /// </summary>
    public interface IUploadLockManager
    {
        Task<IDisposable> LockAsync(string contentSourceId, CancellationToken cancellationToken);
    }
}

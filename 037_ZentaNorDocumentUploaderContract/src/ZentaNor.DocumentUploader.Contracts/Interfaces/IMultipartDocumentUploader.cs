/*
 * Asynchronous multipart uploader that reports progress, completion and a computed checksum
 * through events and is disposable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentUploader.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IMultipartDocumentUploader : IDisposable
    {
        event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;
        event EventHandler<UploadFinishedEventArgs> UploadFinished;
        event EventHandler<ChecksumCalculatedEventArgs> ChecksumCalculated;

        /// <summary>
        /// Returns an OperationResult wrapping the uploaded document's model.
        /// </summary>
        Task<OperationResult<DocumentModel>> Upload(CancellationToken cancellationToken);
    }
}

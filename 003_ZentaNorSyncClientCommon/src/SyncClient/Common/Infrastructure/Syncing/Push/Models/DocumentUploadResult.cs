/*
 * Wraps an operation result together with the upload method used for a document. It can be built
 * empty, from a method alone, or from an existing result plus a method.
 */
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
    public class DocumentUploadResult<TResult> : OperationResult<TResult>
    {
        /// <summary>
        /// Leaves UploadMethod at its enum's default value, because only the other constructors
        /// assign it.
        /// </summary>
        public DocumentUploadResult()
        {
        }

        public DocumentUploadResult(DocumentUploadMethod uploadMethod)
        {
            UploadMethod = uploadMethod;
        }

        public DocumentUploadResult(OperationResult source, TResult result, DocumentUploadMethod uploadMethod) : base(source, result)
        {
            UploadMethod = uploadMethod;
        }

        public DocumentUploadResult(OperationResult<TResult> source, DocumentUploadMethod uploadMethod) : base(source)
        {
            UploadMethod = uploadMethod;
        }

        public DocumentUploadMethod UploadMethod { get; private set; }
    }
}

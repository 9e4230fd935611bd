using System.Collections.Generic;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// versionNumber in the first OpenDocument overload is nullable but has no default, so callers
    /// must pass it explicitly, even if null.
    /// </summary>
    public interface IEchoingClientFacade
    {
        /// <summary>
        /// Starts the monitoring process.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops monitoring process.
        /// </summary>
        void Stop();

        /// <summary>
        /// Requests the document opening by Id. If the document was not checked out it will be checked out and downloaded.
        /// </summary>
        /// <param name="documentId">Document identifier in ZentaNor</param>
        /// <param name="action">A defined set of renviDex actions</param>
        void OpenDocument(string documentId, OpenAction action, int? versionNumber);

        /// <summary>
        /// Requests the document opening by Id. If the document was not checked out it will be checked out and downloaded.
        /// </summary>
        /// <param name="request">request data</param>
        void OpenDocument(ObtainDocumentWorkerRequest request);

        /// <summary>
        /// Requests the document opening by ObtainDocumentWorkerRequest batch. If the document was not checked out it will be checked out and downloaded.
        /// </summary>
        /// <param name="requests">requests</param>
        void OpenDocuments(List<ObtainDocumentWorkerRequest> requests);

        /// <summary>
        /// Download read only attachmnets from ZentaNor.
        /// </summary>
        /// <param name="attachmentRequests">request data</param>
        void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests);
    }
}

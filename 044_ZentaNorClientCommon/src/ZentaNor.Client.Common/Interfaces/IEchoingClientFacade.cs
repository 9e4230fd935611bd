/*
 * Facade that starts and stops echoing and opens documents or read-only attachments. Documents can
 * be opened singly by id, action and optional version number, or through worker requests, one at a
 * time or as a list.
 */
using System.Collections.Generic;

using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IEchoingClientFacade
    {
        void Start();

        void Stop();

        void OpenDocument(string documentId, OpenAction action, int? versionNumber);

        void OpenDocument(ObtainDocumentWorkerRequest request);

        void OpenDocuments(List<ObtainDocumentWorkerRequest> requests);

        void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests);
    }
}

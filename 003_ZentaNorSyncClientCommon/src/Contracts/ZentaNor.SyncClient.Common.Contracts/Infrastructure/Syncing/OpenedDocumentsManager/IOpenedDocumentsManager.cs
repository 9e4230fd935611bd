/*
 * Declares a manager with explicit Start and Stop that adds opened documents, removes one by
 * envelope identifier or by full path, or clears them all.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager
{
    public interface IOpenedDocumentsManager
    {
        void Start();
        void Stop();
        void ClearOpenedDocuments();
        void AddOpenedDocument(IOpenedDocument openedDocument);
        void RemoveOpenedDocumentWithEnvelopeId(string documentEnvelopeId);
        void RemoveOpenedDocumentWithFullPath(string fileFullPath);
    }
}

/*
 * Raises the import's events: session upload finished, document progress, errors, document
 * completion, cancellation and multipart finalizing. Each method takes its own event-args type.
 */
using ZentaNor.DocumentImport.Contracts.EventArgs;

namespace ZentaNor.DocumentImport.Interfaces
{
    public interface IDocumentImportEventManager
    {
        void RaiseSessionUploadFinished(SessionUploadFinishedEventArgs eventArgs);

        void RaiseDocumentUploadProgressChanged(DocumentUploadProgressChangedEventArgs eventArgs);

        void RaiseImportError(ImportErrorEventArgs eventArgs);

        void RaiseDocumentProcessingCompleted(DocumentProcessingCompletedEventArgs eventArgs);

        void RaiseDocumentProcessingCancelled(DocumentProcessingCancelledEventArgs eventArgs);

        void RaiseDocumentMultipartUploadFinalizing(DocumentMultipartUploadFinalizingEventArgs eventArgs);
    }
}

/*
 * Relays document-import notifications: a caller hands event data to a Raise method, which passes
 * it unchanged to the handlers subscribed to the matching event. One object serves both the
 * raising and subscribing interfaces, so producers and listeners share only this instance.
 */
using System;
using ZentaNor.DocumentImport.Contracts.EventArgs;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Interfaces;

namespace ZentaNor.DocumentImport
{
    public class DocumentImportEventManager : IDocumentImportEventManager, IDocumentImportEvents
    {
        public event EventHandler<SessionUploadFinishedEventArgs> SessionUploadFinished;
        public event EventHandler<DocumentUploadProgressChangedEventArgs> DocumentUploadProgressChanged;
        public event EventHandler<ImportErrorEventArgs> ImportError;
        public event EventHandler<DocumentProcessingCompletedEventArgs> DocumentProcessingCompleted;
        public event EventHandler<DocumentProcessingCancelledEventArgs> DocumentProcessingCancelled;
        public event EventHandler<DocumentMultipartUploadFinalizingEventArgs> DocumentMultipartUploadFinalizing;

        /// <summary>
        /// Handlers run synchronously on the calling thread with this manager as sender. With no
        /// subscribers the call does nothing, and an exception from a handler reaches the caller
        /// and skips later handlers.
        /// </summary>
        public void RaiseSessionUploadFinished(SessionUploadFinishedEventArgs eventArgs)
        {
            // The delegate is read once, so a handler unsubscribing on another thread cannot cause
            // a null dereference here.
            SessionUploadFinished?.Invoke(this, eventArgs);
        }

        public void RaiseDocumentUploadProgressChanged(DocumentUploadProgressChangedEventArgs eventArgs)
        {
            DocumentUploadProgressChanged?.Invoke(this, eventArgs);
        }

        public void RaiseImportError(ImportErrorEventArgs eventArgs)
        {
            ImportError?.Invoke(this, eventArgs);
        }

        public void RaiseDocumentProcessingCompleted(DocumentProcessingCompletedEventArgs eventArgs)
        {
            DocumentProcessingCompleted?.Invoke(this, eventArgs);
        }

        public void RaiseDocumentProcessingCancelled(DocumentProcessingCancelledEventArgs eventArgs)
        {
            DocumentProcessingCancelled?.Invoke(this, eventArgs);
        }

        public void RaiseDocumentMultipartUploadFinalizing(DocumentMultipartUploadFinalizingEventArgs eventArgs)
        {
            // Like the other Raise methods, this forwards eventArgs exactly as given, including
            // null.
            DocumentMultipartUploadFinalizing?.Invoke(this, eventArgs);
        }
    }
}

/*
 * Events raised during an import, each with its own typed args object. Every item-level args type
 * carries ItemId and ItemSize, so a listener can match each event to one item and its byte size.
 * The session-finished event carries only the session Guid.
 */
using System;
using ZentaNor.DocumentImport.Contracts.EventArgs;

namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IDocumentImportEvents
    {
        event EventHandler<SessionUploadFinishedEventArgs> SessionUploadFinished;
        
        event EventHandler<DocumentUploadProgressChangedEventArgs> DocumentUploadProgressChanged;
        
        event EventHandler<ImportErrorEventArgs> ImportError;

        event EventHandler<DocumentProcessingCompletedEventArgs> DocumentProcessingCompleted;

        event EventHandler<DocumentProcessingCancelledEventArgs> DocumentProcessingCancelled;

        event EventHandler<DocumentMultipartUploadFinalizingEventArgs> DocumentMultipartUploadFinalizing;
    }
}

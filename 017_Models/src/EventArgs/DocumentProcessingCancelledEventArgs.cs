/*
 * Args for DocumentProcessingCancelled: the item, its size, and a message describing the
 * cancellation.
 */
using System;

namespace ZentaNor.DocumentImport.Contracts.EventArgs
{
    public class DocumentProcessingCancelledEventArgs
    {
        public Guid ItemId { get; set; }
        public long ItemSize { get; set; }
        public string CancellationMessage { get; set; }
    }
}

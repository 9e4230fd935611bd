/*
 * Args for DocumentProcessingCompleted, carrying the finished item's Guid and size.
 */
using System;

namespace ZentaNor.DocumentImport.Contracts.EventArgs
{
    public class DocumentProcessingCompletedEventArgs
    {
        public Guid ItemId { get; set; }

        public long ItemSize { get; set; }
    }
}

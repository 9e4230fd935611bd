/*
 * Args for DocumentMultipartUploadFinalizing, naming the item by Guid and giving its size.
 */
using System;

namespace ZentaNor.DocumentImport.Contracts.EventArgs
{
    public class DocumentMultipartUploadFinalizingEventArgs
    {
        public Guid ItemId { get; set; }

        public long ItemSize { get; set; }
    }
}

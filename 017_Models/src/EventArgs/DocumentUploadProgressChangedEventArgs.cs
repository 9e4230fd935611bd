/*
 * Args for DocumentUploadProgressChanged; ProgressPercentage is a plain int, and this class
 * enforces no range on it.
 */
using System;

namespace ZentaNor.DocumentImport.Contracts.EventArgs
{
    public class DocumentUploadProgressChangedEventArgs
    {
        public Guid ItemId { get; set; }

        public long ItemSize { get; set; }

        public int ProgressPercentage { get; set; }
    }
}

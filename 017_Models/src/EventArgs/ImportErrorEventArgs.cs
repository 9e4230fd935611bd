/*
 * Args for ImportError: the failed item, its size, an ErrorCode, an Exception that may be null,
 * and whether the item is a folder.
 */
using System;
using ZentaNor.DocumentImport.Contracts.Enumerations;

namespace ZentaNor.DocumentImport.Contracts.EventArgs
{
    public class ImportErrorEventArgs
    {
        public Guid ItemId { get; set; }

        public long ItemSize { get; set; }

        public ErrorCode ErrorCode { get; set; }

        public Exception Exception { get; set; }

        public bool IsFolder { get; set; }
    }
}

/*
 * One file or folder node in a session's item tree. Parent and ChildItems link nodes in both
 * directions, so a recursive walk that follows both properties revisits nodes. The counts and
 * sizes are plain settable totals; nothing here keeps them consistent with ChildItems. State and
 * ErrorCode default to New and None.
 */
using System;
using System.Collections.Generic;
using ZentaNor.DocumentImport.Contracts.Enumerations;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class ImportSessionItem
    {
        public Guid Id { get; set; }

        public ImportSessionItem Parent { get; set; }

        public string EnvelopeId { get; set; }

        public string FullPath { get; set; }

        public bool IsFolder { get; set; }

        public ImportSessionItemState State { get; set; }

        public ErrorCode ErrorCode { get; set; }

        public List<ImportSessionItem> ChildItems { get; set; }

        public int ChildFoldersCount { get; set; }

        public int FilesCount { get; set; }

        public int TotalItemsCount { get; set; }

        public long TotalSize { get; set; }

        public long ValidContentTotalSize { get; set; }

        public string ContentHash { get; set; }

        public ImportFailureDetails ImportFailureDetails { get; set; }
        
        public List<Guid> FailedParents { get; set; }
        
        public bool RescheduleManualRetry { get; set; }
    }
}

/*
 * Per-session file counts by outcome, plus byte totals. The sizes are long, so totals above about
 * 2.1 billion bytes still fit.
 */
namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class ImportSessionProgressInfo
    {
        public int TotalFilesCount { get; set; }

        public int UploadedFilesCount { get; set; }

        public int FailedFilesCount { get; set; }

        public int CanceledFilesCount { get; set; }

        public long TotalFilesSize { get; set; }

        public long ProcessedFilesSize { get; set; }
    }
}

/*
 * One summary row: a file count, whether the row succeeded, and a nullable failure category.
 */
using ZentaNor.DocumentImport.Contracts.Enumerations;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class ImportSessionReportRecord
    {
        public int NumberOfFiles { get; set; }
        
        public bool IsSuccessful { get; set; }
        
        public FailureCategory? FailureCategory { get; set; }
    }
}

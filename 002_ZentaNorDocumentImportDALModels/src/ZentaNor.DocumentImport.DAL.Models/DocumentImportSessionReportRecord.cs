/*
 * One summary row of a session report: a file count, a success flag and an integer failure
 * category.
 */
namespace ZentaNor.DocumentImport.DAL.Models
{
    public class DocumentImportSessionReportRecord
    {
        public int NumberOfFiles { get; set; }

        public bool IsSuccessful { get; set; }

        public int FailureCategory { get; set; }
    }
}

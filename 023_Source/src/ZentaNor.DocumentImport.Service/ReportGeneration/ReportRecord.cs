/*
 * One row of the CSV import report. IsSuccessfullyImported picks the success or error file; size
 * is held as text and attempts as a number.
 */
namespace ZentaNor.DocumentImport.ReportGeneration
{
    internal class ReportRecord
    {
        public bool IsSuccessfullyImported { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string FileSize { get; set; }

        public string NewLocation { get; set; }

        public string EnvelopeId { get; set; }

        public string DocumentId { get; set; }

        public string Error { get; set; }

        public string ErrorMessage { get; set; }

        public int UploadAttempts { get; set; }
    }
}

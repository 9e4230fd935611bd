/*
 * Contract for producing a user's import session report, optionally marked final, and for finding
 * that user's active reports folder.
 */
namespace ZentaNor.DocumentImport.ReportGeneration
{
    internal interface IImportReportGenerator
    {
        string GenerateImportSessionReport(string userId, bool markReportAsFinal);
        string GetActiveImportSessionReportsFolder(string userId);
    }
}

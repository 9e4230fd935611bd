/*
 * Contract for writing report records into a reports folder, optionally marked final, and for
 * resolving the session reports folder under a given path.
 */
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.ReportGeneration
{
    internal interface IImportReportWriter
    {
        string WriteDataToReports(string reportsFolderPath, bool markReportAsFinal, IEnumerable<ReportRecord> reportRecords);
        string GetImportSessionReportsFolder(string reportsFolderPath);
    }
}

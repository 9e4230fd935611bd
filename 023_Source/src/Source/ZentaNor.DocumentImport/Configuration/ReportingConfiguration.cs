/*
 * Root folder for import reports. The default contains an unexpanded environment variable.
 */
namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("Reporting")]
    internal class ReportingConfiguration : ConfigurationBase
    {
        public string ReportsRootFolder { get; set; } = @"%LOCALAPPDATA%\NetDocuments\Logs\DocumentImportReports";
    }
}

/*
 * Writes import results to two CSV files, one for successful and one for failed items, by adding
 * NLog file targets and rules to the shared logging configuration for the length of each call.
 * WriteDataToReports picks or creates a report folder, chooses one numeric suffix shared by both
 * file names so earlier reports are kept, registers the targets, routes each record to the success
 * or error logger by its import flag, and removes the targets and rules in a finally block. Target
 * and rule names are fixed, so only one writing session can be registered at a time.
 */
namespace ZentaNor.DocumentImport.ReportGeneration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using EnsureThat;

    using NLog;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    using ZentaNor.DocumentImport.Configuration;
    using ZentaNor.DocumentImport.Interfaces;

    using Resources = Properties.Resources;

    /// <summary>
    /// Initiates new report generation for each method invocation. Writes data to .csv files with NLog.
    /// </summary>
    internal class NLogCsvImportReportWriter : IImportReportWriter
    {
        /// <summary>
        /// Year, then day, then month; changing it would stop the wildcard search from finding
        /// folders already made under this pattern, so numbering would restart.
        /// </summary>
        private const string ReportDirectoryNameDateFormat = "yyyy-dd-MM";
        private const char SuffixDelimiter = '_';
        /// <summary>
        /// Used both for the numeric index suffix and for the final marker, e.g. index 2 gives
        /// "_2".
        /// </summary>
        private const string SuffixPart = "_{0}";
        private const string CsvExtension = "csv";
        private const string AsteriskSymbol = "*";
        /// <summary>
        /// Doubled braces survive string.Format, giving e.g. ${event-properties:Size}, the NLog
        /// renderer that reads that key from the log event.
        /// </summary>
        private const string EventPropertyLayoutFormat = "${{event-properties:{0}}}";

        /// <summary>
        /// These keys must match between the properties set in WriteDataToReports and the column
        /// layouts; a mismatch leaves the column empty.
        /// </summary>
        private const string SourcePathPropertyName = "SourcePath";
        private const string FilenamePropertyName = "Filename";
        private const string NewLocationPropertyName = "NewLocation";
        private const string SizePropertyName = "Size";
        private const string EnvelopeIdPropertyName = "EnvelopeId";
        private const string DocumentIdPropertyName = "DocumentId";
        private const string ErrorPropertyName = "Error";
        private const string ErrorMessagePropertyName = "ErrorMessage";
        private const string UploadAttemptsPropertyName = "UploadAttempts";

        private const string CsvSuccessReportTargetName = "CsvSuccessReportTarget";
        private const string CsvErrorReportTargetName = "csvErrorReportTarget";
        private const string CsvSuccessReportLoggerName = "csvSuccessReportLogger";
        private const string CsvErrorReportLoggerName = "csvErrorReportLogger";

        private readonly string reportsRootFolder;
        private readonly LoggingConfiguration loggerConfiguration;
        private readonly IFileSystemOperationWrapper fileSystemOperationWrapper;

        /// <summary>
        /// Assigned anew on each call by InitializeReportsWritingSession; only meaningful while a
        /// write is in progress.
        /// </summary>
        private Logger successReportLogger;
        private Logger errorReportLogger;

        public NLogCsvImportReportWriter(ReportingConfiguration reportingConfiguration, IFileSystemOperationWrapper fileSystemOperationWrapper)
        {
            Ensure.That(reportingConfiguration, nameof(reportingConfiguration)).IsNotNull();
            Ensure.That(fileSystemOperationWrapper, nameof(fileSystemOperationWrapper)).IsNotNull();
            
            this.fileSystemOperationWrapper = fileSystemOperationWrapper;
            // Variables such as %TEMP% in the configured path are expanded once, here.
            this.reportsRootFolder = Environment.ExpandEnvironmentVariables(reportingConfiguration.ReportsRootFolder);
            // The configuration object is captured once; every call adds its targets and rules to
            // this same shared instance.
            this.loggerConfiguration = LogManager.Configuration;
        }

        /// <summary>
        /// Writes processing result data to the file-based CSV report.
        /// </summary>
        /// <param name="reportsFolderPath">Report's containing folder path.</param>
        /// <param name="markReportAsFinal">Defines whether report file should have 'final' marker or not.</param>
        /// <param name="reportRecords">Report's records.</param>
        /// <returns>Sub-folder location. This should be passed with next calls of this method.</returns>
        public string WriteDataToReports(string reportsFolderPath, bool markReportAsFinal, IEnumerable<ReportRecord> reportRecords)
        {
            // A null record set throws before any folder, file or target is created.
            Ensure.That(reportRecords, nameof(reportRecords)).IsNotNull();

            var subFolderForReports = string.Empty;

            try
            {
                // Kept inside the try so that a failure after one target is registered still
                // reaches the cleanup in finally.
                subFolderForReports = this.InitializeReportsWritingSession(reportsFolderPath, markReportAsFinal);

                foreach (var reportRecord in reportRecords)
                {
                    // The event carries the same logger name as the logger it is sent through
                    // below.
                    var logEvent = new LogEventInfo(LogLevel.Info, this.GetLoggerNameForReportRecord(reportRecord), string.Empty);
                    logEvent.Properties[SourcePathPropertyName] = reportRecord.FilePath;
                    logEvent.Properties[FilenamePropertyName] = reportRecord.FileName;
                    logEvent.Properties[SizePropertyName] = reportRecord.FileSize;
                    logEvent.Properties[NewLocationPropertyName] = reportRecord.NewLocation;
                    logEvent.Properties[EnvelopeIdPropertyName] = reportRecord.EnvelopeId;
                    logEvent.Properties[DocumentIdPropertyName] = reportRecord.DocumentId;
                    logEvent.Properties[ErrorPropertyName] = reportRecord.Error;
                    logEvent.Properties[ErrorMessagePropertyName] = reportRecord.ErrorMessage;
                    logEvent.Properties[UploadAttemptsPropertyName] = reportRecord.UploadAttempts;

                    // Success records go to the success file with its columns, all others to the
                    // error file.
                    var targetLogger = this.GetLoggerForReportRecord(reportRecord);
                    targetLogger.Log(logEvent);
                }
            }
            finally
            {
                // Runs whether or not writing failed, so the per-call targets and rules are always
                // removed.
                this.FinishReportsWritingSession();
            }

            // The folder actually used; passing it back on later calls keeps writing into the same
            // folder instead of a new dated one.
            return subFolderForReports;
        }

        /// <summary>Gets folder path appropriate for import sessions.</summary>
        /// <param name="reportsFolderPath">Report's containing folder path.</param>
        /// <returns>Report's containing folder path.</returns>
        public string GetImportSessionReportsFolder(string reportsFolderPath)
        {
            // A blank or whitespace path falls back to the root folder itself, with no dated
            // subfolder; either way the folder is created if missing.
            var reportsFolder = !string.IsNullOrWhiteSpace(reportsFolderPath)
                ? reportsFolderPath
                : this.reportsRootFolder;
            this.fileSystemOperationWrapper.CreateDirectoryIfNotExists(reportsFolder);
            return reportsFolder;
        }

        private string InitializeReportsWritingSession(string reportsFolderPath, bool markReportAsFinal)
        {
            var sessionReportsFolder = this.CreateFolderForReports(reportsFolderPath);
            // When final, both names get "_" plus the final marker resource, so final reports are
            // named apart from ordinary ones.
            var finalnessMarker = markReportAsFinal ? string.Format(SuffixPart, Resources.FinalReportMarker) : string.Empty;
            var successReportFileName = Resources.SuccessReportFileName + finalnessMarker;
            var errorReportFileName = Resources.ErrorReportFileName + finalnessMarker;

            // The wildcard finds earlier reports with the same base name, which decide the next
            // free index.
            var successReportFilesExisted =
                this.fileSystemOperationWrapper.GetDirectoryFiles(
                    sessionReportsFolder,
                    successReportFileName + AsteriskSymbol,
                    SearchOption.TopDirectoryOnly);
            var errorReportFilesExisted =
                this.fileSystemOperationWrapper.GetDirectoryFiles(
                    sessionReportsFolder,
                    errorReportFileName + AsteriskSymbol,
                    SearchOption.TopDirectoryOnly);

            // We need same suffix for both success and error reports.
            var indexForFileNames = Math.Max(
                this.GetIndexForName(successReportFilesExisted, successReportFileName),
                this.GetIndexForName(errorReportFilesExisted, errorReportFileName));

            // Path is folder, base name, optional "_n" index and ".csv".
            var successCsvReportTarget = this.CreateCsvReportTarget(
                CsvSuccessReportTargetName,
                Path.Combine(sessionReportsFolder, this.BuildNameWithIndex(successReportFileName, indexForFileNames) + "." + CsvExtension),
                this.GetLayoutForReport());
            
            this.loggerConfiguration.AddTarget(successCsvReportTarget);
            // The rule matches only the logger with exactly this name at Info or above; RuleName
            // lets FinishReportsWritingSession remove it by name.
            this.loggerConfiguration.LoggingRules.Add(new LoggingRule(CsvSuccessReportLoggerName, LogLevel.Info, successCsvReportTarget) { RuleName = CsvSuccessReportLoggerName });

            var errorCsvReportTarget = this.CreateCsvReportTarget(
                CsvErrorReportTargetName, 
                Path.Combine(sessionReportsFolder, this.BuildNameWithIndex(errorReportFileName, indexForFileNames) + "." + CsvExtension),
                this.GetFailedItemsLayoutForReport());

            this.loggerConfiguration.AddTarget(errorCsvReportTarget);
            this.loggerConfiguration.LoggingRules.Add(new LoggingRule(CsvErrorReportLoggerName, LogLevel.Info, errorCsvReportTarget) { RuleName = CsvErrorReportLoggerName });

            // Loggers already handed out earlier keep their old routing until reconfigured;
            // without this call records would not reach the new files.
            LogManager.ReconfigExistingLoggers();

            // Fetched after reconfiguration so they route to the targets just added.
            this.successReportLogger = LogManager.GetLogger(CsvSuccessReportLoggerName);
            this.errorReportLogger = LogManager.GetLogger(CsvErrorReportLoggerName);

            return sessionReportsFolder;
        }

        private void FinishReportsWritingSession()
        {
            this.loggerConfiguration.RemoveTarget(CsvSuccessReportTargetName);
            this.loggerConfiguration.RemoveTarget(CsvErrorReportTargetName);

            this.loggerConfiguration.RemoveRuleByName(CsvSuccessReportLoggerName);
            this.loggerConfiguration.RemoveRuleByName(CsvErrorReportLoggerName);

            // Reconfigured again so the cached loggers stop pointing at the removed targets.
            LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// CleanupFileName = false keeps the built path as is instead of letting NLog clean
        /// characters out of the name.
        /// </summary>
        private Target CreateCsvReportTarget(string targetName, string fileName, CsvLayout csvLayout) =>
            new FileTarget(targetName)
            {
                FileName = fileName, 
                CleanupFileName = false, 
                Layout = csvLayout,
                Encoding = Encoding.UTF8
            };

        /// <summary>
        /// Success file columns: source path, file name, new location, size, envelope id and
        /// document id; only the first three use automatic quoting.
        /// </summary>
        private CsvLayout GetLayoutForReport()
        {
            var csvLayout = this.CreateCsvLayout();
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportSourcePathHeader, Quoting = CsvQuotingMode.Auto, Layout = this.GetEventPropertyLayout(SourcePathPropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportFilenameHeader, Quoting = CsvQuotingMode.Auto, Layout = this.GetEventPropertyLayout(FilenamePropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportNewLocationHeader, Quoting = CsvQuotingMode.Auto, Layout = this.GetEventPropertyLayout(NewLocationPropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportSizeHeader, Layout = this.GetEventPropertyLayout(SizePropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportEnvelopeIdHeader, Layout = this.GetEventPropertyLayout(EnvelopeIdPropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportDocumentIdHeader, Layout = this.GetEventPropertyLayout(DocumentIdPropertyName) });
            return csvLayout;
        }

        /// <summary>
        /// Error file columns: source path, file name, error, error message and upload attempts.
        /// </summary>
        private CsvLayout GetFailedItemsLayoutForReport()
        {
            var csvLayout = this.CreateCsvLayout();
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportSourcePathHeader, Quoting = CsvQuotingMode.Auto, Layout = this.GetEventPropertyLayout(SourcePathPropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportFilenameHeader, Quoting = CsvQuotingMode.Auto, Layout = this.GetEventPropertyLayout(FilenamePropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportErrorHeader, Layout = this.GetEventPropertyLayout(ErrorPropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportErrorMessageHeader, Layout = this.GetEventPropertyLayout(ErrorMessagePropertyName) });
            csvLayout.Columns.Add(new CsvColumn { Name = Resources.ReportUploadAttemptsHeader, Layout = this.GetEventPropertyLayout(UploadAttemptsPropertyName) });
            return csvLayout;
        }

        /// <summary>
        /// Valid only after InitializeReportsWritingSession has assigned the loggers.
        /// </summary>
        private Logger GetLoggerForReportRecord(ReportRecord reportRecord)
            => reportRecord.IsSuccessfullyImported
                ? this.successReportLogger
                : this.errorReportLogger;

        private string GetLoggerNameForReportRecord(ReportRecord reportRecord)
            => reportRecord.IsSuccessfullyImported
                ? CsvSuccessReportLoggerName
                : CsvErrorReportLoggerName;

        private Layout GetEventPropertyLayout(string propertyName)
            => Layout.FromString(string.Format(EventPropertyLayoutFormat, propertyName));

        /// <summary>
        /// Auto takes the delimiter from regional settings; WithHeader writes a header row from the
        /// resource column names.
        /// </summary>
        private CsvLayout CreateCsvLayout() => new CsvLayout { Delimiter = CsvColumnDelimiterMode.Auto, WithHeader = true };

        /// <summary>
        /// A given path is used as is; otherwise a new folder under the root is named after today's
        /// date, with an index when that name is taken.
        /// </summary>
        private string CreateFolderForReports(string reportsFolderPath)
        {
            string reportsFolder;
            if (!string.IsNullOrWhiteSpace(reportsFolderPath))
            {
                reportsFolder = reportsFolderPath;
            }
            else
            {
                // Uses local time, not UTC, so the folder date follows the machine's time zone.
                var currentReportsFolderStaticNamePart = DateTime.Now.ToString(ReportDirectoryNameDateFormat);
                var currentReportsFoldersExisted = this.fileSystemOperationWrapper.GetDirectories(
                    this.reportsRootFolder,
                    currentReportsFolderStaticNamePart + AsteriskSymbol,
                    SearchOption.TopDirectoryOnly);
                // Example: with folders D and D_1 already present for date part D, the index is 2
                // and the new folder is D_2.
                var indexForName = this.GetIndexForName(currentReportsFoldersExisted, currentReportsFolderStaticNamePart);
                reportsFolder = Path.Combine(this.reportsRootFolder, this.BuildNameWithIndex(currentReportsFolderStaticNamePart, indexForName));
            }

            this.fileSystemOperationWrapper.CreateDirectoryIfNotExists(reportsFolder);
            return reportsFolder;
        }

        /// <summary>
        /// Gets the index of prospective report(.csv file) or destination folder.
        /// </summary>
        /// <remarks>
        /// Index is an integer number, which could be preceded by static part of destination folder/reports file name.
        /// </remarks>
        /// <param name="existedNames">Array of existed destination folders or report files.</param>
        /// <param name="nameStaticPart">Static part of name of folder or file.</param>
        /// <returns>Destination index for prospective destination folder or report file.</returns>
        private int GetIndexForName(IEnumerable<string> existedNames, string nameStaticPart)
        {
            // Worked example: with base R and existing names R and R_1, the suffixes are empty and
            // "1"; the empty one sets 1, then 1 >= 1 sets 2, so 2 is returned. No matches gives 0,
            // which means no suffix; non-numeric suffixes are ignored.
            var destinationIndex = 0;
            // Strips the base name and any leading underscores, leaving only the suffix.
            var names = existedNames.Select(i => i.Remove(0, nameStaticPart.Length).TrimStart(SuffixDelimiter));
            foreach (var name in names)
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    destinationIndex = 1;
                    continue;
                }

                if (int.TryParse(name, out var nameInt) && nameInt >= destinationIndex)
                {
                    destinationIndex = nameInt + 1;
                }
            }

            return destinationIndex;
        }

        /// <summary>
        /// Builds destination folder or report file name by concatenating static part of the name with index marker, if index is provided.
        /// </summary>
        /// <param name="nameStaticPart">Static part of name of folder or file.</param>
        /// <param name="indexForName">Destination index for destination folder or report file. Could be empty.</param>
        /// <returns>Name of destination folder or report file.</returns>
        private string BuildNameWithIndex(string nameStaticPart, int indexForName)
        {
            // Index 0 adds nothing, so the first folder or file has no suffix; e.g. base R with
            // index 2 gives R_2.
            var indexPart = indexForName > 0 ? string.Format(SuffixPart, indexForName) : string.Empty;
            return nameStaticPart + indexPart;
        }
    }
}

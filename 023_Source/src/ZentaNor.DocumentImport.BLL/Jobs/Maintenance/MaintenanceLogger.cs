/*
 * Creates a per-session CSV failure report by adding a dedicated NLog file target and logging rule
 * to the global configuration in Create and removing them again in Dispose. Create takes a suffix
 * from the reports folder name, so the target and rule names differ per folder. Log writes one row
 * per failed document removal, and LogSessionFinished appends a closing row. Each row's cells come
 * from event properties whose keys are the same resource header strings used to name the CSV
 * columns, so the two must stay in step.
 */
using System;
using System.Text;
using EnsureThat;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using Resources = ZentaNor.DocumentImport.Properties.Resources;
using ZentaNor.DocumentImport.Jobs;

namespace ZentaNor.DocumentImport.Jobs.Maintenance
{
	internal class MaintenanceLogger : IMaintenanceLogger, IDisposable
	{

		private const string MaintenanceLoggerBaseName = nameof(MaintenanceLogger);
		private const string MaintenanceReportTargetName = "MaintenanceReportTarget";
		private const string MaintenanceReportName = "Maintenance_Failures_Report.csv";
		private const string DateFormat = "yyyy-MM-dd HH:mm:ss.ff";
		private const string SessionMaintenanceFinished = "Session maintenance finished.";

		private readonly NLog.ILogger logger;
		private readonly string reportPath;
		private readonly IFileSystemOperationWrapper fileSystemOperationWrapper;

		protected MaintenanceLogger(NLog.ILogger logger, string reportPath, IFileSystemOperationWrapper fileSystemOperationWrapper)
		{
			this.logger = logger;
			this.reportPath = reportPath;
			this.fileSystemOperationWrapper = fileSystemOperationWrapper;
		}

		public static MaintenanceLogger Create(string reportsFolderPath, IFileSystemOperationWrapper fileSystemOperationWrapper)
		{
			Ensure.String.IsNotNullOrEmpty(reportsFolderPath, nameof(reportsFolderPath));
			Ensure.Any.IsNotNull(fileSystemOperationWrapper, nameof(fileSystemOperationWrapper));

			// The last segment of the folder path becomes the name suffix: for a folder ending in
			// "abc" the logger is "MaintenanceLogger|abc" and the target is
			// "MaintenanceReportTarget|abc".
			var loggerGuid = System.IO.Path.GetFileName(reportsFolderPath);

			var config = LogManager.Configuration;

			var path = System.IO.Path.Combine(reportsFolderPath, MaintenanceReportName);
			var target = CreateCsvReportTarget(MaintenanceReportTargetName + "|" + loggerGuid, path);

			var loggerName = MaintenanceLoggerBaseName + "|" + loggerGuid;
			var loggingRule = new LoggingRule(loggerName, LogLevel.Info, target) { RuleName = loggerName};

			config.LoggingRules.Add(loggingRule);
			config.AddTarget(target);
			// Assigning the configuration back and reconfiguring existing loggers makes the new
			// rule take effect before the logger is fetched below. The rule matches only this
			// exact logger name, at Info level and above.
			LogManager.Configuration = config;
			LogManager.ReconfigExistingLoggers();

			return new MaintenanceLogger(LogManager.GetLogger(loggerName), path, fileSystemOperationWrapper);
		}

		public void Log(DocumentRemovalResult message)
		{
			var eventInfo = new LogEventInfo(LogLevel.Info, MaintenanceLoggerBaseName, string.Empty);

			eventInfo.Properties[Resources.ReportDateHeader] = message.DateUtc.ToString(DateFormat);
			eventInfo.Properties[Resources.ReportSourcePathHeader] = message.LocalPath;
			eventInfo.Properties[Resources.ReportFilenameHeader] = message.NdName;
			eventInfo.Properties[Resources.ReportEnvelopeIdHeader] = message.EnvelopeId;
			eventInfo.Properties[Resources.ReportDocumentIdHeader] = message.DocumentId;
			eventInfo.Properties[Resources.ReportErrorMessageHeader] = message.Exception.Message;
			eventInfo.Properties[Resources.ReportActionTakenHeader] = message.RemoveActionMethod;

			logger.Log(eventInfo);
		}

		public void LogSessionFinished(Guid sessionId)
		{
			// No row is written when the report file does not exist, so a session without logged
			// failures does not get a report created just for the finishing row. This row fills
			// only the date, envelope ID and action columns.
			if (!fileSystemOperationWrapper.IsFileExist(reportPath))
			{
				return;
			}

			var eventInfo = new LogEventInfo(LogLevel.Info, MaintenanceLoggerBaseName, string.Empty);

			eventInfo.Properties[Resources.ReportDateHeader] = DateTime.UtcNow.ToString(DateFormat);
			eventInfo.Properties[Resources.ReportEnvelopeIdHeader] = sessionId;
			eventInfo.Properties[Resources.ReportActionTakenHeader] = SessionMaintenanceFinished;

			logger.Log(eventInfo);
		}

		public void Dispose()
		{
			var config = LogManager.Configuration;
			// Rebuilds the target name from the logger name: "MaintenanceLogger|abc" minus the
			// base name leaves "|abc", giving "MaintenanceReportTarget|abc", the name Create gave
			// the target.
			config.RemoveTarget(MaintenanceReportTargetName + logger.Name.Substring(MaintenanceLoggerBaseName.Length));
			config.RemoveRuleByName(logger.Name);
			LogManager.Configuration = config;
			LogManager.ReconfigExistingLoggers();
		}

		private static Target CreateCsvReportTarget(string targetName, string fileName)
		{
			var layout = GetCsvLayoutForReport();

			return new FileTarget(targetName)
			{
				FileName = fileName,
				CleanupFileName = false,
				Layout = layout,
				Encoding = Encoding.UTF8
			};
		}

		private static CsvLayout GetCsvLayoutForReport()
		{
			// WithHeader writes the column names as a header row. The order of columns here sets
			// the CSV column order, whatever order Log sets the properties in.
			return new CsvLayout
			{
				Delimiter = CsvColumnDelimiterMode.Auto,
				WithHeader = true,
				Columns = {
					CreateCsvColumn(Resources.ReportDateHeader),
					CreateCsvColumn(Resources.ReportSourcePathHeader),
					CreateCsvColumn(Resources.ReportFilenameHeader),
					CreateCsvColumn(Resources.ReportEnvelopeIdHeader),
					CreateCsvColumn(Resources.ReportDocumentIdHeader),
					CreateCsvColumn(Resources.ReportActionTakenHeader),
					CreateCsvColumn(Resources.ReportErrorMessageHeader)
				}
			};
		}

		private static CsvColumn CreateCsvColumn(string name)
		{
			var layout = Layout.FromString("${event-properties:"+ name +"}");

			return new CsvColumn(name, layout);
		}
	}
}

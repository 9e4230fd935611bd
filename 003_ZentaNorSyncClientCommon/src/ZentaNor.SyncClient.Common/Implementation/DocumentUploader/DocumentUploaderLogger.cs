/*
 * Sends every uploader log call to the static Enterprise Library logger. Levels differ only by
 * category name, so filtering and destinations depend on how those four categories are configured.
 */
using System;
using ZentaNor.Logger;
using EnterpriseLogger = Microsoft.Practices.EnterpriseLibrary.Logging.Logger;

namespace ZentaNor.SyncClient.Common.DocumentUploader
{
	public class DocumentUploaderLogger : ILogger
	{
		private const string TraceCategory = "DocumentUploaderTrace";
		private const string DebugCategory = "DocumentUploaderDebug";
		private const string InfoCategory = "DocumentUploaderInfo";
		private const string ErrorCategory = "DocumentUploaderError";

		public void Trace(object value)
		{
			EnterpriseLogger.Write(value, TraceCategory);
		}

		public void Debug(object value)
		{
			EnterpriseLogger.Write(value, DebugCategory);
		}

		public void Info(object value)
		{
			EnterpriseLogger.Write(value, InfoCategory);
		}

		public void Error(object value)
		{
			EnterpriseLogger.Write(value, ErrorCategory);
		}

		public void Error(Exception exception, string message)
		{
			// Puts the message and the exception's ToString output (type, message and stack trace)
			// on separate lines of a single entry.
			EnterpriseLogger.Write($"{message}{Environment.NewLine}{exception}", ErrorCategory);
		}
	}
}

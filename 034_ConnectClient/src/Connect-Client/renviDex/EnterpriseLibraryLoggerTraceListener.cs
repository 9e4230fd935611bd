/*
 * Every write and trace event ends in a Logger.Write call under the category passed to the
 * constructor; Write and WriteLine behave the same, adding no line break.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ZentaNor.Client
{
	using Logger = Microsoft.Practices.EnterpriseLibrary.Logging.Logger;

	/// <summary>
	/// Enterprise Library Trace Listener redirects the TraceSource output to Enterprise Library Logger output.
	/// </summary>
	public class EnterpriseLibraryLoggerTraceListener : TraceListener
	{
		private readonly string logCategory;

		public EnterpriseLibraryLoggerTraceListener(string logCategory)
		{
			this.logCategory = logCategory;
		}

		public override void Write(string message)
		{
			Logger.Write(message, logCategory);
		}

		public override void WriteLine(string message)
		{
			Logger.Write(message, logCategory);
		}

		/// <summary>
		/// Source, event type, id and cache are dropped; only the message text is logged.
		/// </summary>
		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
		{
			Write(message);
		}

		public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
		{
			// With null args the format string is logged as it is; otherwise it is formatted with
			// the invariant culture, so "id {0}" with 5 logs "id 5".
			var message = args != null ? String.Format(CultureInfo.InvariantCulture, format, args) : format;
			TraceEvent(eventCache, source, eventType, id, message);
		}
	}
}

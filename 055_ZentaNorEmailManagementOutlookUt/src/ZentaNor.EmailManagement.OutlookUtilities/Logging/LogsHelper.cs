/*
 * Extension methods that write messages and exceptions to one shared TraceSource. Describe turns
 * an exception into text, walking its inner exceptions down to a depth limit, and the text then
 * goes through the string Log overload. A failure while tracing never escapes; it is reported
 * through Trace.WriteLine instead.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace ZentaNor.EmailManagement.OutlookUtilities.Logging
{
    /// <summary>
    /// Writes the log of the Outlook utilities through their trace source (named <see cref="Constants.TraceSourceName"/>).
    /// </summary>
    public static class LogsHelper
    {
        /// <summary>
        /// Created once per process with SourceLevels.All, so the source itself filters out no
        /// event type.
        /// </summary>
        private static readonly TraceSource traceSource = new TraceSource(Constants.TraceSourceName, SourceLevels.All);

        /// <summary>
        /// Logs an exception with its source, message, stack trace and inner exceptions.
        /// </summary>
        public static void Log(this Exception exception, TraceEventType eventType)
        {
            if (exception != null)
            {
                Log(Describe(exception, 0), eventType);
            }
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        public static void Log(this string message, TraceEventType eventType)
        {
            try
            {
                traceSource.TraceEvent(eventType, 0, message);
                // Flushed after every event, so each entry reaches the listeners' output at once.
                traceSource.Flush();
            }
            catch (Exception exception)
            {
                // Swallowing the exception keeps logging from breaking the caller.
                Trace.WriteLine(string.Format(Constants.LoggingBrokenMessageFormat, Constants.TraceSourceName, exception.Message));
            }
        }

        private static string Describe(Exception exception, int level)
        {
            var text = new StringBuilder()
                .AppendLine(string.Format(Constants.ExceptionSourceFormat, exception.Source))
                .AppendLine(string.Format(Constants.ExceptionMessageFormat, exception.Message))
                .AppendLine(string.Format(Constants.ExceptionStacktraceFormat, exception.StackTrace));

            // The check is level + 1 < limit. With a limit of 3, levels 0, 1 and 2 are described
            // and any deeper inner exceptions are left out.
            if (exception.InnerException != null && level + 1 < Constants.MaxExceptionLogLevel)
            {
                text.AppendLine(Constants.InnerExceptionFormat).Append(Describe(exception.InnerException, level + 1));
            }

            return text.ToString();
        }
    }
}

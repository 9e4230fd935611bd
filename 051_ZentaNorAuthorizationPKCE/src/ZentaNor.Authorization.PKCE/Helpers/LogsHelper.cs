/*
 * Writes verbose trace messages to a named TraceSource that is created on first use, flushing it
 * after each event.
 */
using System;
using System.Diagnostics;

namespace ZentaNor.Authorization.PKCE.Helpers
{
    internal static class LogsHelper
    {
        private static readonly Lazy<TraceSource> traceSource = new Lazy<TraceSource>(() =>
            new TraceSource("ZentaNor.Authorization.PKCE"));

        public static void LogTrace(string message)
        {
            LogSafe(message, TraceEventType.Verbose);
        }

        private static void LogSafe(string message, TraceEventType eventType)
        {
            try
            {
                traceSource.Value.TraceEvent(eventType, 0, message);
                traceSource.Value.Flush();
            }
            catch (Exception e)
            {
                // An exception from writing or flushing is reported through the global Trace error
                // output instead of being rethrown to the caller.
                Trace.TraceError($"[{DateTime.UtcNow}]: Unable write to logs {e.Message}");
            }
        }
    }
}

/*
 * Writes client log lines through one shared TraceSource named ndClickJournal, which is created
 * lazily on first use. Information is always written, while Debug and every Error overload are
 * written only when tracing is enabled. Every level goes out as TraceInformation with an [INF],
 * [DBG] or [ERR] prefix.
 */
using ZentaNor.NdClickServer;
using System;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System.Security.Principal;
using System.Diagnostics;

namespace ZentaNor.NdClickClient.Helpers
{
    public class NdClickLogger : INdClickLogger
    {
        private static readonly Lazy<TraceSource> traceSource;
        private const string NdClickJournalName = "ndClickJournal";
        /// <summary>
        /// Static and set by every constructor, so the most recently created logger decides tracing
        /// for all instances; before any logger is constructed it stays false.
        /// </summary>
        private static bool isTracingEnabled = false;

        public NdClickLogger(IEnvironmentHelper environmentHelper)
        {
            isTracingEnabled = environmentHelper.IsTracingEnabled;
        }

        static NdClickLogger()
        {
            traceSource = new Lazy<TraceSource>(() => new TraceSource(NdClickJournalName));
        }

        public void Information(string message)
        {
            traceSource.Value.TraceInformation($"[INF] {message}");
        }

        public void Debug(string message)
        {
            if (isTracingEnabled)
            {
                traceSource.Value.TraceInformation($"[DBG] {message}");
            }
        }

        public void Error(Exception ex)
        {
            if (isTracingEnabled)
            {
                traceSource.Value.TraceInformation($"[ERR] {ex}");
            }
        }

        public void Error(Exception ex, string message)
        {
            if (isTracingEnabled)
            {
                // The exception's ToString output, stack trace included, follows the message on a
                // new line.
                traceSource.Value.TraceInformation($"[ERR] {message}\n{ex}");
            }
        }

        public void Error(string message)
        {
            if (isTracingEnabled)
            {
                traceSource.Value.TraceInformation($"[ERR] {message}");
            }
        }
    }
}

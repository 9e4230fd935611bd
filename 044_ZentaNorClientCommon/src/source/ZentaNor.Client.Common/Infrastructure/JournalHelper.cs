/*
 * Writes journal records for user actions as JSON text to the TraceSource named by
 * TRACESOURCE_NAME. Both public methods pass a factory to AddJournalRecord so that building and
 * serializing the record happen inside its guard. A failure is traced rather than thrown, with
 * Trace.WriteLine as the last fallback.
 */
using System;
using System.Diagnostics;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using Newtonsoft.Json;

namespace ZentaNor.Client.Common.Infrastructure
{
    using JetBrains.Annotations;

    public static class JournalHelper
    {
        private const string TRACESOURCE_NAME = "renviDexJournal";
        private static readonly Lazy<TraceSource> traceSource =
                    new Lazy<TraceSource>(() => new TraceSource(TRACESOURCE_NAME));

        [PublicAPI]
        public static void AddRecord(string action, string userId = null, string docId = null, int? docVersion = null, string docPath = null, OperationResult operation = null)
        {
            AddJournalRecord(() => new JournalRecord(action, userId, docId, docVersion, docPath, operation.NullCheck(o => (OperationStatus?)o.Status), operation.NullCheck(o => o.StatusMessage)), action);
        }

        [PublicAPI]
        public static void AddAttachmentRelatedRecord(string action, string userId = null, string docId = null, string attachmentPath = null, OperationResult operation = null)
        {
            AddJournalRecord(() => new AttachmentJournalRecord(action, userId, docId, attachmentPath, operation.NullCheck(o => (OperationStatus?)o.Status), operation.NullCheck(o => o.StatusMessage)), action);
        }

        /// <summary>
        /// The record factory runs inside the try, so exceptions from building the record and from
        /// JSON serialization are caught as well.
        /// </summary>
        private static void AddJournalRecord(Func<object> getJournalRecord, string journalAction)
        {
            try
            {
                var record = getJournalRecord();

                traceSource.Value.TraceInformation(JsonConvert.SerializeObject(record));
            }
            catch (Exception ex)
            {
                // Reporting the failure can itself throw, so a nested guard falls back to
                // Trace.WriteLine and journaling never surfaces an exception to the caller.
                try
                {
                    TracingHelper.WriteIfEnabled("Unable to journal action: {0}{1}{2}", journalAction, Environment.NewLine, ex);
                    traceSource.Value.TraceInformation("{0}: {1}", journalAction, ex.Message);
                }
                catch
                {
                    Trace.WriteLine(ex.ToString(), $"Cannot Trace to {TRACESOURCE_NAME}");
                }
            }
        }
    }
}

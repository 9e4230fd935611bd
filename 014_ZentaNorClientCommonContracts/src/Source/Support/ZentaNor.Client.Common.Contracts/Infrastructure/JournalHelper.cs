/*
 * Writes journal entries as JSON through a single trace source. Each public method wraps its
 * record construction in a lambda and passes it to AddJournalRecord. That method builds the
 * record, serializes it with Json.NET and traces it at information level. If building or
 * serializing throws, a short line made from the action and the exception message is traced
 * instead. If that also fails, the full exception goes to Trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public static class JournalHelper
    {
        public const string JOURNAL_DATE_FORMAT = "M/dd/yyyy HH:mm:ss,fff (UTC zzz)";
        private const string TRACESOURCE_NAME = "renviDexJournal";
        /// <summary>
        /// Lazy delays creating the trace source until the first record. Its default mode is
        /// thread-safe, so concurrent first calls share one instance.
        /// </summary>
        private static readonly Lazy<TraceSource> traceSource = new Lazy<TraceSource>(() => new TraceSource(TRACESOURCE_NAME));

        public static void AddRecord(string action, string userId = null, string docId = null, int? docVersion = null, string docPath = null, OperationResult operation = null)
        {
            // With no operation, the ?. operator gives null for both status and message, so the
            // record is written without them.
            AddJournalRecord(() => new JournalRecord(action, userId, docId, docVersion, docPath, operation?.NullCheck(o => o.Status), operation?.NullCheck(o => o.StatusMessage)), action);
        }

        public static void AddAttachmentRelatedRecord(string action, string userId = null, string docId = null, string attachmentPath = null, OperationResult operation = null)
        {
            AddJournalRecord(() => new AttachmentJournalRecord(action, userId, docId, attachmentPath, operation?.NullCheck(o => o.Status), operation?.NullCheck(o => o.StatusMessage)), action);
        }

        public static void AddEmailRecord(string action, string subject = null, string messageId = null, string userId = null, string docId = null, OperationResult operation = null)
        {
            // The status is stored as its string form. A null operation leaves both
            // OperationStatus and StatusMessage null.
            AddJournalRecord(() => new JournalEmailRecord
            {
                OperationStatus = operation?.Status.ToString(),
                Action = action,
                UserId = userId,
                DocumentId = docId,
                EmailSubject = subject,
                MessageId = messageId,
                StatusMessage = operation?.StatusMessage
            }, action);
        }

        public static void AddSettingsRecord(string action, List<JournalSettingValue> values)
        {
            AddJournalRecord(() => new JournalSettingsRecord
                                   {
                                       Action = action,
                                       Settings = values
                                   }, action);
        }

        /// <summary>
        /// Takes a factory rather than a finished record, so exceptions thrown while building the
        /// record are caught here too. journalAction is used only in the fallback line.
        /// </summary>
        private static void AddJournalRecord(Func<object> getJournalRecord, string journalAction)
        {
            try
            {
                var journalRecord = getJournalRecord();

                // The record's JSON is the whole traced message, so its property names become the
                // journal's format.
                traceSource.Value.TraceInformation(JsonConvert.SerializeObject(journalRecord));
            }
            catch (Exception ex)
            {
                try
                {
                    // First fallback: traces only the action and the exception message, skipping
                    // serialization.
                    traceSource.Value.TraceInformation("{0}: {1}", journalAction, ex.Message);
                }
                catch
                {
                    // Last fallback, for when the trace source itself throws. It writes the full
                    // exception to the Trace listeners under a category that names the journal.
                    Trace.WriteLine(ex.ToString(), "Cannot Trace to renviDexJournal");
                }
            }
        }

        /// <summary>
        /// Follows the same path as the other records, but every value is required, including the
        /// access time.
        /// </summary>
        public static void AddForceCheckInRecord(string action, string userId, string docId, int docVersion, string docPath, DateTime accessed)
        {
            AddJournalRecord(() => new ForceCheckInJournalRecord(action, userId, docId, docVersion, docPath, accessed), action);
        }
    }
}

/*
 * Journal entry for one attachment action, stamped with the local time when it is built and
 * serialized with short keys such as "user", "status" and "reason". The operation status enum is
 * stored as its name text, so a missing status stays null and is dropped from the output.
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    // ReSharper disable once InconsistentNaming
    public class AttachmentJournalRecord
    {
        /// <summary>
        /// Month has no leading zero, day has two digits, time is 24-hour, and milliseconds follow
        /// a comma.
        /// </summary>
        private const string JOURNAL_DATE_FORMAT = "M/dd/yyyy HH:mm:ss,fff";

        public AttachmentJournalRecord(string action, string userId, string docId, string attachmentPath, OperationStatus? operationStatus, string statusMessage)
        {
            // DateTime.Now rather than UTC, so the stamp follows the machine's time zone, and the
            // "/" and ":" separators come from the current culture.
            this.Date = System.DateTime.Now.ToString(JOURNAL_DATE_FORMAT);
            this.Action = action;
            this.UserId = userId;
            this.DocumentId = docId;
            this.AttachmentPath = attachmentPath;
            // Enum name text, or null when no status is given, which EmitDefaultValue false then
            // omits.
            this.OperationStatus = operationStatus?.ToString();
            this.StatusMessage = statusMessage;
        }

        [DataMember(Name = "date")]
        public string Date { get; set; }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "user", EmitDefaultValue = false)]
        public string UserId { get; set; }

        [DataMember(Name = "DocumentId", EmitDefaultValue = false)]
        public string DocumentId { get; set; }

        [DataMember(Name = "AttachmentPath", EmitDefaultValue = false)]
        public string AttachmentPath { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string OperationStatus { get; set; }

        [DataMember(Name = "reason", EmitDefaultValue = false)]
        public string StatusMessage { get; set; }
    }
}

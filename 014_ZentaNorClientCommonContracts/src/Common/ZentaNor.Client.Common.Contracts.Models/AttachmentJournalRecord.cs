using System;
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class AttachmentJournalRecord
    {
        public AttachmentJournalRecord(string action, string userId, string docId, string attachmentPath, OperationStatus? operationStatus, string statusMessage)
        {
            // Local time with its UTC offset. In a custom format "/" and ":" are replaced by the
            // current culture's separators, so the text can differ between machines.
            Date = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss,fff (UTC zzz)");
            Action = action;
            UserId = userId;
            DocumentId = docId;
            AttachmentPath = attachmentPath;
            // A null status stays null and, because EmitDefaultValue is false, "status" is
            // omitted; otherwise the enum member name is written.
            OperationStatus = operationStatus?.ToString();
            StatusMessage = statusMessage;
        }

        /// <summary>
        /// Event occurrence date (required!)
        /// </summary>
        [DataMember(Name = "date")]
        public string Date { get; set; }

        /// <summary>
        /// Name of the event (required!)
        /// </summary>
        [DataMember(Name = "action")]
        public string Action { get; set; }

        /// <summary>
        /// Who did
        /// </summary>
        [DataMember(Name = "user", EmitDefaultValue = false)]
        public string UserId { get; set; }

        /// <summary>
        /// DocId of the email being uploaded
        /// </summary>
        [DataMember(Name = "DocumentId", EmitDefaultValue = false)]
        public string DocumentId { get; set; }

        /// <summary>
        /// Attachment being uploaded
        /// </summary>
        [DataMember(Name = "AttachmentPath", EmitDefaultValue = false)]
        public string AttachmentPath { get; set; }

        /// <summary>
        /// Completed, Failed, Partial, Invalid
        /// </summary>
        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string OperationStatus { get; set; }

        /// <summary>
        /// Short statement why operation failed.
        /// </summary>
        [DataMember(Name = "reason", EmitDefaultValue = false)]
        public string StatusMessage { get; set; }
    }
}

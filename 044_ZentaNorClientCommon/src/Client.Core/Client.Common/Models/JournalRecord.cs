/*
 * One journal entry serialized with short member names. The full constructor stamps the local time
 * as preformatted text and stores the operation status as its enum name. Optional members left
 * null are left out of the output, while date and action are always written.
 */
using System;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Models
{
    /// <summary>
    /// Journal file record
    /// </summary>
    [DataContract]
    public class JournalRecord
    {
        /// <summary>
        /// The month is unpadded, the day padded and the hours in 24-hour form, with milliseconds
        /// after a comma. In a custom format, "/" and ":" are replaced by the current culture's
        /// separators, so the text can differ between machines.
        /// </summary>
        private const string JOURNAL_DATE_FORMAT = "M/dd/yyyy HH:mm:ss,fff";

        public JournalRecord()
        {
        }

        public JournalRecord(string action, string userId, string docId, int? docVersion, string docPath,
            OperationStatus? operationStatus, string statusMessage)
        {
            Date = DateTime.Now.ToString(JOURNAL_DATE_FORMAT);
            Action = action;
            UserId = userId;
            DocumentId = docId;
            DocumentVersion = docVersion;
            DocumentPath = docPath;
            // Stores the enum member's name as text, not its numeric value.
            OperationStatus = operationStatus.NullCheck<OperationStatus?, string>(s => s.ToString());
            StatusMessage = statusMessage;
        }

        [DataMember(Name = "date")]
        public string Date { get; set; }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "user", EmitDefaultValue = false)]
        public string UserId { get; set; }

        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string DocumentId { get; set; }
                                                    
        [DataMember(Name = "ver", EmitDefaultValue = false)]
        public int? DocumentVersion { get; set; }

        [DataMember(Name = "path", EmitDefaultValue = false)]
        public string DocumentPath { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string OperationStatus { get; set; }

        [DataMember(Name = "reason", EmitDefaultValue = false)]
        public string StatusMessage { get; set; }
    }
}

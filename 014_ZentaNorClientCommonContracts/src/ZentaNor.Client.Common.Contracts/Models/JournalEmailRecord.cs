namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains email journal record.
    /// </summary>
    [DataContract]
    public class JournalEmailRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JournalEmailRecord"/> class.
        /// </summary>
        public JournalEmailRecord()
        {
            // Only construction stamps Date, using local time in the same culture-dependent format
            // as the other journal records. When DataContractSerializer deserializes, the
            // constructor is not run and Date keeps the payload's value. StatusMessage is written
            // under the "httpStatus" key, while JournalRecord uses "reason".
            this.Date = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss,fff (UTC zzz)");
        }

        /// <summary>
        /// Gets date.
        /// </summary>
        [DataMember(Name = "date")]
        public string Date { get; set; }

        /// <summary>
        /// Gets action.
        /// </summary>
        [DataMember(Name = "action")]
        public string Action { get; set; }

        /// <summary>
        /// Gets user.
        /// </summary>
        [DataMember(Name = "user", EmitDefaultValue = false)]
        public string UserId { get; set; }

        /// <summary>
        /// Gets document id.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string DocumentId { get; set; }

        /// <summary>
        /// Gets message id.
        /// </summary>
        [DataMember(Name = "messageId", EmitDefaultValue = false)]
        public string MessageId { get; set; }

        /// <summary>
        /// Gets email subject.
        /// </summary>
        [DataMember(Name = "emailSubject", EmitDefaultValue = false)]
        public string EmailSubject { get; set; }

        /// <summary>
        /// Gets operation status.
        /// </summary>
        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string OperationStatus { get; set; }

        /// <summary>
        /// Gets operation status message.
        /// </summary>
        [DataMember(Name = "httpStatus", EmitDefaultValue = false)]
        public string StatusMessage { get; set; }
    }
}

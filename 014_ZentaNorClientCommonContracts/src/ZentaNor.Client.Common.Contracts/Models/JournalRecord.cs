namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Runtime.Serialization;
    using ZentaNor.Rest.Contracts.Enums;

    /// <summary>
    /// Contains Journal record.
    /// </summary>
    [DataContract]
    public class JournalRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JournalRecord"/> class.
        /// </summary>
        public JournalRecord()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JournalRecord"/> class.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="userId">User id.</param>
        /// <param name="docId">Document id.</param>
        /// <param name="docVersion">Document version.</param>
        /// <param name="docPath">Document path.</param>
        /// <param name="operationStatus">Operation status.</param>
        /// <param name="statusMessage">Operation status message.</param>
        public JournalRecord(string action, string userId, string docId, int? docVersion, string docPath, OperationStatus? operationStatus, string statusMessage)
        {
            // Only this constructor stamps Date. The parameterless constructor leaves it null, and
            // because Date lacks EmitDefaultValue = false, it is still written, as null.
            this.Date = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss,fff (UTC zzz)");
            this.Action = action;
            this.UserId = userId;
            this.DocumentId = docId;
            // A null version is left out of the serialized record, but 0 is written, because null
            // is the only default of int?.
            this.DocumentVersion = docVersion;
            this.DocumentPath = docPath;
            // The status reaches the record as text produced by ToString() on the value, not as
            // the enum type itself.
            this.OperationStatus = operationStatus.NullCheck(s => s.ToString());
            this.StatusMessage = statusMessage;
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
        /// Gets document version.
        /// </summary>
        [DataMember(Name = "ver", EmitDefaultValue = false)]
        public int? DocumentVersion { get; set; }

        /// <summary>
        /// Gets document path.
        /// </summary>
        [DataMember(Name = "path", EmitDefaultValue = false)]
        public string DocumentPath { get; set; }

        /// <summary>
        /// Gets operation status.
        /// </summary>
        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string OperationStatus { get; set; }

        /// <summary>
        /// Gets operation status message.
        /// </summary>
        [DataMember(Name = "reason", EmitDefaultValue = false)]
        public string StatusMessage { get; set; }
    }
}

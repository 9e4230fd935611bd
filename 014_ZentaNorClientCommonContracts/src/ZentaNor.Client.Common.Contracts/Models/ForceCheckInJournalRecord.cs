namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains force check-in journal record.
    /// </summary>
    [DataContract]
    public class ForceCheckInJournalRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForceCheckInJournalRecord"/> class.
        /// </summary>
        /// <param name="action">Journal action.</param>
        /// <param name="userId">Current user id.</param>
        /// <param name="docId">Document id.</param>
        /// <param name="docVersion">Document version number.</param>
        /// <param name="docPath">Document path.</param>
        /// <param name="accessed">Journal accessed time.</param>
        public ForceCheckInJournalRecord(string action, string userId, string docId, int docVersion, string docPath, DateTime accessed)
        {
            // Date records when this object was built, from the local clock, not when the event
            // happened. The custom format depends on culture: '/' and ':' become the current
            // culture's separators, and zzz appends the local offset, for example +02:00.
            this.Date = DateTime.Now.ToString("M/dd/yyyy HH:mm:ss,fff (UTC zzz)");
            // accessed is written with the same format. The zzz offset is always the local
            // machine's offset, whatever the Kind of the value passed in.
            this.Accessed = accessed.ToString("M/dd/yyyy HH:mm:ss,fff (UTC zzz)");
            this.Action = action;
            this.UserId = userId;
            this.DocumentId = docId;
            // The int argument always has a value here, so "ver" is always written, even when it
            // is 0.
            this.DocumentVersion = docVersion;
            this.DocumentPath = docPath;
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
        /// Gets accessed.
        /// </summary>
        [DataMember(Name = "accessed")]
        public string Accessed { get; set; }
    }
}

namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Whether the record for this document id, version and user exists in the database.
    /// </summary>
    public class DocumentEchoExistanceInfo
    {
        public string DocumentId { get; set; }
        public int Version { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// Flag, that selects if document exists or not
        /// </summary>
        public bool ExistsInDb { get; set; }
    }
}

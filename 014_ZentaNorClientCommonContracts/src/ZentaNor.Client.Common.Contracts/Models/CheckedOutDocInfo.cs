namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Record of a document version opened by a user, with its open time stored as UTC DateTime
    /// ticks.
    /// </summary>
    public class CheckedOutDocInfo
    {
        public string DocumentId { get; set; }
        public int Version { get; set; }
        public string UserId { get; set; }
        public bool IsClosed { get; set; }
        public bool IsReadOnly { get; set; }
        public long OpenedUtcTicks { get; set; } // time in universal time, ticks. UTC has same value in every time zone.
        public string VersionLabel { get; set; }    // alphanumeric version value for display and lookup
    }
}

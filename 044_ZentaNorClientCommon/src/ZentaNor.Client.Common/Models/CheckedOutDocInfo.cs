/*
 * Record of a document version opened by a user, with the open time kept as UTC ticks.
 */
namespace ZentaNor.Client.Common.Models
{
    public class CheckedOutDocInfo
    {
        public string DocumentId { get; set; }
        public int Version { get; set; }
        public string UserId { get; set; }
        public bool IsClosed { get; set; }
        public bool IsReadOnly { get; set; }
        public long OpenedUtcTicks { get; set; }
    }
}

/*
 * Stores the status name and identifier of a document, keyed by document id, with its update time
 * in UTC ticks.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class DocumentStatusEntity
    {
        [BsonId]
        public string DocumentId { get; set; }

        public string Name { get; set; }

        public string Identifier { get; set; }

        public long UpdatedUtcTicks { get; set; }
    }
}

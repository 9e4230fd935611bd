/*
 * Stores a location keyed by its location id, with identifier, name, type number and path; other
 * entities hold references to it.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class RecentLocationEntity
    {
        [BsonId]
        public string LocationId { get; set; }

        public string LocationIdentifier { get; set; }

        public string LocationName { get; set; }

        public int LocationType { get; set; }

        public string LocationPath { get; set; }
    }
}

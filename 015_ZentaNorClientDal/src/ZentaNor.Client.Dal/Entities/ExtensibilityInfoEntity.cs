/*
 * Stores the title of an extensibility client, keyed by its client id.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class ExtensibilityInfoEntity
    {
        [BsonId]
        public string ClientId { get; set; }

        public string Title { get; set; }
    }
}

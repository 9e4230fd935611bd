/*
 * Stores analytics data as text, one document per type string, which is the key.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class AnalyticsInfoEntity
    {
        [BsonId]
        public string Type { get; set; }

        public string Data { get; set; }
    }
}

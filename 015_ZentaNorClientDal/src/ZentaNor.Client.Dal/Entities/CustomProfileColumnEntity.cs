/*
 * Stores a custom profile column value, one document per user id.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class CustomProfileColumnEntity
    {
        [BsonId]
        public string UserId { get; set; }

        public string Value { get; set; }
    }
}

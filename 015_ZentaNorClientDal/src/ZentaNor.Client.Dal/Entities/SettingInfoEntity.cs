/*
 * Stores a setting value as text, keyed by the setting id.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class SettingInfoEntity
    {
        [BsonId]
        public string SettingId { get; set; }

        public string Value { get; set; }
    }
}

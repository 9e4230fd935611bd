/*
 * Stores a dialog view setting as a name-value pair keyed by the setting name.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class DialogViewOptionsEntity
    {
        [BsonId]
        public string Setting { get; set; }

        public string Value { get; set; }
    }
}

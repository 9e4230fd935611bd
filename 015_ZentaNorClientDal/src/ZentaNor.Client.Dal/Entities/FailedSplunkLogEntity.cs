/*
 * Stores a serialized log entry for a user, keyed by a Guid that is generated on insert.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class FailedSplunkLogEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string SerializedLog { get; set; }

        public string UserId { get; set; }
    }
}

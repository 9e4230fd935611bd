/*
 * Stores one checked-out document version for a user, with read-only and closed flags; the Guid id
 * is generated on insert.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class CheckedOutDocInfoEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string DocumentId { get; set; }

        public int Version { get; set; }

        public string UserId { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsClosed { get; set; }

        /// <summary>
        /// This holds UTC ticks as a plain long, so no DateTimeKind is stored.
        /// </summary>
        public long OpenedUtcTicks { get; set; }
    }
}

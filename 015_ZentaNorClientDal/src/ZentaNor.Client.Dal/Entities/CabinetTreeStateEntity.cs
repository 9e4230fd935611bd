/*
 * Stores a per-user boolean state for each cabinet, keyed by a Guid that is generated on insert.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class CabinetTreeStateEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string UserId { get; set; }

        public string CabinetId { get; set; }

        public bool State { get; set; }
    }
}

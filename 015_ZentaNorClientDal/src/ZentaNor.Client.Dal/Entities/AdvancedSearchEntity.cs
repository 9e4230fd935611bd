/*
 * Stores the last advanced search of a user for a container, keyed by a Guid that is generated on
 * insert.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class AdvancedSearchEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string UserId { get; set; }

        public string ContainerId { get; set; }

        public string LastSearch { get; set; }
    }
}

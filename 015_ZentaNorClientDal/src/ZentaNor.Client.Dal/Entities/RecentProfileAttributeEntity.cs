/*
 * Stores a recently used attribute value by attribute number, with optional date ticks in UTC and
 * a description.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class RecentProfileAttributeEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public int AttrNum { get; set; }

        public string Value { get; set; }

        public long? DateValueUtcTicks { get; set; }

        public string Description { get; set; }
    }
}

/*
 * Stores location metadata text for an email item of a user, with a flag for treating the item as
 * outgoing.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class OutlookItemLocationMetadataEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string EmailId { get; set; }

        public string UserId { get; set; }

        public string Metadata { get; set; }

        public bool TreatAsOutgoing { get; set; }
    }
}

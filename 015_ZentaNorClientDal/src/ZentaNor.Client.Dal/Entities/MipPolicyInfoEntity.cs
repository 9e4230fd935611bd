/*
 * Stores the MIP policy name and rules of one document version; echo and cached document records
 * reference it by its Guid id, which is generated on insert.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class MipPolicyInfoEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string DocumentId { get; set; }

        public string DocumentIdentifier { get; set; }

        public int Version { get; set; }

        public string MipPolicyName { get; set; }

        public int MipRules { get; set; }
    }
}

/*
 * Stores a per-user, per-cabinet template that refers to recent profile attribute documents kept
 * in their own collection, which are loaded only through Include.
 */
using System;
using System.Collections.Generic;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class RecentProfileTemplateEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string UserId { get; set; }

        public string Cabinet { get; set; }

        [BsonRef(DatabaseCollectionNames.RecentProfileAttributes)]
        public List<RecentProfileAttributeEntity> ProfileAttributes { get; set; }
    }
}

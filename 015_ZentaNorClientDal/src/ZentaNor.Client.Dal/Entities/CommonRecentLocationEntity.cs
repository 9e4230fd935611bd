/*
 * Links a user to a recent location and stamps the link with its update time in UTC ticks.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class CommonRecentLocationEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string UserId { get; set; }

        public long UpdatedUtcTicks { get; set; }

        /// <summary>
        /// Only a reference into RecentLocations is stored; reads fill the location fully only
        /// after Include on this member.
        /// </summary>
        [BsonRef(DatabaseCollectionNames.RecentLocations)]
        public RecentLocationEntity RecentLocation { get; set; }
    }
}

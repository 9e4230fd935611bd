/*
 * Stores a suggested recent location for a user and email address, with the cabinet, retained
 * attributes text and update time in UTC ticks.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class SuggestedRecentLocationEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string UserId { get; set; }

        public string EmailAddress { get; set; }

        public long UpdatedUtcTicks { get; set; }

        /// <summary>
        /// This is a reference into RecentLocations, filled only after Include.
        /// </summary>
        [BsonRef(DatabaseCollectionNames.RecentLocations)]
        public RecentLocationEntity RecentLocation { get; set; }

        public string RetainedAttributes { get; set; }

        public string CabinetId { get; set; }
    }
}

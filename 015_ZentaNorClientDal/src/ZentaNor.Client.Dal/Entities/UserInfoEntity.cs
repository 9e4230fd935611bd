/*
 * Stores a user's profile keyed by user id: display name, email, organization, sort preference,
 * default navigation location and update time in UTC ticks.
 */
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class UserInfoEntity
    {
        [BsonId]
        public string UserId { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string Organization { get; set; }

        public long UpdatedUtcTicks { get; set; }

        public bool IsDefaultSortByKey { get; set; }

        public string DefaultNavigationLocation { get; set; }
    }
}

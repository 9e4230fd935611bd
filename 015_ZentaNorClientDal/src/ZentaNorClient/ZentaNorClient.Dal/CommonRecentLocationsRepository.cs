/*
 * Reads and removes a user's recent locations, joining each stored entry to its related location
 * record to build lightweight info objects.
 */
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Dal
{
    public class CommonRecentLocationsRepository : GenericRepository<CommonRecentLocationEntity>
    {
        /// <summary>
        /// Upper bound on how many entries GetUserRecentLocations returns.
        /// </summary>
        const int MAX_RECENT_COUNT = 10;

        public CommonRecentLocationsRepository(IDbContext storage)
            : base(storage)
        {
        }

        public List<RecentLocationStorageInfo> GetUserRecentLocations(string userId)
        {
            // Sorts newest first by UpdatedUtcTicks and keeps the first ten, so a user with 15
            // entries gets the 10 most recently updated.
            return Get(x => x.UserId == userId).OrderByDescending(x => x.UpdatedUtcTicks).Take(MAX_RECENT_COUNT)
                .Select(item => new RecentLocationStorageInfo(item.RecentLocationId, item.RecentLocation.LocationName
                , item.RecentLocation.LocationType, item.RecentLocation.LocationPath)).ToList();
        }

        public bool DeleteCommonRecentLocation(string id, string userId)
        {
            bool found = false;

            // Every match is deleted, not just the first. The method returns false only when
            // nothing matched the id and user pair.
            var items = Get(x => x.RecentLocationId == id && x.UserId == userId);
            foreach (var item in items)
            {
                Delete(item);
                found = true;
            }

            return found;
        }
    }
}

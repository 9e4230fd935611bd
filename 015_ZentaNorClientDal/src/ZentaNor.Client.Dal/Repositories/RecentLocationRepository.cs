/*
 * Gives the generic DataBaseRepository base the RecentLocationEntity type and the
 * DatabaseCollectionNames.RecentLocations collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class RecentLocationRepository : DataBaseRepository<RecentLocationEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.RecentLocations;
    }
}

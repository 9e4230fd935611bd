/*
 * Binds the repository to the CommonRecentLocations collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class CommonRecentLocationsRepository : DataBaseRepository<CommonRecentLocationEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.CommonRecentLocations;
    }
}

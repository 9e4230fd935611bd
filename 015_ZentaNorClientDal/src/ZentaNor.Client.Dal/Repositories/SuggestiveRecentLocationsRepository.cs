/*
 * Gives the generic DataBaseRepository base the SuggestedRecentLocationEntity type and the
 * DatabaseCollectionNames.SuggestedRecentLocations collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class SuggestiveRecentLocationsRepository : DataBaseRepository<SuggestedRecentLocationEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.SuggestedRecentLocations;
    }
}

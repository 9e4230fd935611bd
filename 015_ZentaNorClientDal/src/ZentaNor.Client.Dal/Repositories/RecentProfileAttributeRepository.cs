/*
 * Gives the generic DataBaseRepository base the RecentProfileAttributeEntity type and the
 * DatabaseCollectionNames.RecentProfileAttributes collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class RecentProfileAttributeRepository : DataBaseRepository<RecentProfileAttributeEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.RecentProfileAttributes;
    }
}

/*
 * Binds the repository to the AdvancedSearchSettings collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class AdvancedSearchRepository : DataBaseRepository<AdvancedSearchEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.AdvancedSearchSettings;
    }
}

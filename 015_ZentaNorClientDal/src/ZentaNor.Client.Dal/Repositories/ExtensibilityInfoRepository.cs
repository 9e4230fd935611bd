/*
 * Binds the repository to the ExtensibilityInfoes collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class ExtensibilityInfoRepository : DataBaseRepository<ExtensibilityInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.ExtensibilityInfoes;
    }
}

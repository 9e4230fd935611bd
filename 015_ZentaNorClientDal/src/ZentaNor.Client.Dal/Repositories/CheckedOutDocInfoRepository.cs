/*
 * Binds the repository to the CheckedOutDocInfoes collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class CheckedOutDocInfoRepository : DataBaseRepository<CheckedOutDocInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.CheckedOutDocInfoes;
    }
}

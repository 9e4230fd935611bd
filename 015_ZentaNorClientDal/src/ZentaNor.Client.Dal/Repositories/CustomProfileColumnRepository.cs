/*
 * Binds the repository to the CustomProfileColumns collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class CustomProfileColumnRepository : DataBaseRepository<CustomProfileColumnEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.CustomProfileColumns;
    }
}

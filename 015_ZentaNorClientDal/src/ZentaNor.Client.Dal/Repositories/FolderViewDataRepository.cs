/*
 * Binds the repository to the FolderViewData collection; all behavior is inherited.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class FolderViewDataRepository : DataBaseRepository<FolderViewDataEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.FolderViewData;
    }
}

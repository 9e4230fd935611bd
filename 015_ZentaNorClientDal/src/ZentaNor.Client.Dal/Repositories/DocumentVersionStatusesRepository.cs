/*
 * Binds the repository to the DocumentVersionStatuses collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class DocumentVersionStatusesRepository : DataBaseRepository<DocumentVersionStatusEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.DocumentVersionStatuses;
    }
}

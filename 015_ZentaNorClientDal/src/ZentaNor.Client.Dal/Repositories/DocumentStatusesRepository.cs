/*
 * Binds the repository to the DocumentStatus collection; all behavior is inherited.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class DocumentStatusesRepository : DataBaseRepository<DocumentStatusEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.DocumentStatus;
    }
}

/*
 * Binds the repository to the DeletedDocuments collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class DeletedDocumentsRepository : DataBaseRepository<DeletedDocumentEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.DeletedDocuments;
    }
}

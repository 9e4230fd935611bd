/*
 * Gives the generic DataBaseRepository base the LocalCachedDocumentEntity type and the
 * DatabaseCollectionNames.LocalCachedDocuments collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class LocalCachedDocumentsRepository : DataBaseRepository<LocalCachedDocumentEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.LocalCachedDocuments;
    }
}

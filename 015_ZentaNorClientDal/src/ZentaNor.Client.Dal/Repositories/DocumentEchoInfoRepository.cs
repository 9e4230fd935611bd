/*
 * Binds the repository to the DocumentEchoInfoes collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class DocumentEchoInfoRepository : DataBaseRepository<DocumentEchoInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.DocumentEchoInfoes;
    }
}

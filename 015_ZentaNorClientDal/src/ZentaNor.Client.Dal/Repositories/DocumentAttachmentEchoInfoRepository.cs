/*
 * Binds the repository to the DocumentAttachmentEchoInfoes collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class DocumentAttachmentEchoInfoRepository : DataBaseRepository<DocumentAttachmentEchoInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.DocumentAttachmentEchoInfoes;
    }
}

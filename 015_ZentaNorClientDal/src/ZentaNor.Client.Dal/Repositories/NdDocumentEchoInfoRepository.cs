/*
 * Gives the generic DataBaseRepository base the NdDocumentEchoInfoEntity type and the
 * DatabaseCollectionNames.NdDocumentEchoInfoes collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class NdDocumentEchoInfoRepository : DataBaseRepository<NdDocumentEchoInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.NdDocumentEchoInfoes;
    }
}

/*
 * Gives the generic DataBaseRepository base the MipPolicyInfoEntity type and the
 * DatabaseCollectionNames.MipPolicyInfoes collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class MipPolicyInfoRepository : DataBaseRepository<MipPolicyInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.MipPolicyInfoes;
    }
}

/*
 * Gives the generic DataBaseRepository base the UserInfoEntity type and the
 * DatabaseCollectionNames.UserInfoes collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class UserInfoRepository : DataBaseRepository<UserInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.UserInfoes;
    }
}

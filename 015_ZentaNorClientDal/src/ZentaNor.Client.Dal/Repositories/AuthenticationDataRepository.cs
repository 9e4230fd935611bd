/*
 * Binds the repository to the AuthenticationData collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class AuthenticationDataRepository : DataBaseRepository<AuthenticationDataEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.AuthenticationData;
    }
}

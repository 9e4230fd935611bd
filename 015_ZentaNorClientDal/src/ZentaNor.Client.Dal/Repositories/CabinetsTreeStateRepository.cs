/*
 * Binds the repository to the CabinetsTreeState collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class CabinetsTreeStateRepository : DataBaseRepository<CabinetTreeStateEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.CabinetsTreeState;
    }
}

/*
 * Gives the generic DataBaseRepository base the PredictionLocalCachingSyncronizationEntity type
 * and the DatabaseCollectionNames.PredictionLocalCachingSyncronizations collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class PredictionLocalCachingSynchronizationRepository : DataBaseRepository<PredictionLocalCachingSyncronizationEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.PredictionLocalCachingSyncronizations;
    }
}

/*
 * Binds the repository to the AnalyticsInfo collection; all behavior is inherited.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class AnalyticsInfoRepository : DataBaseRepository<AnalyticsInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.AnalyticsInfo;
    }
}

/*
 * Binds the repository to the FailedSplunkLogs collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class FailedSplunkLogRepository : DataBaseRepository<FailedSplunkLogEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.FailedSplunkLogs;
    }
}

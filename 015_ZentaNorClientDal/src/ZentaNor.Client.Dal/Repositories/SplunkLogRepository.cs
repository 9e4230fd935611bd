/*
 * Gives the generic DataBaseRepository base the SplunkLogEntity type and the
 * DatabaseCollectionNames.SplunkLogs collection name.
 */
using ZentaNor.DocumentImport.DAL.Models;

namespace ZentaNor.Client.Dal.Repositories
{
    public class SplunkLogRepository : DataBaseRepository<SplunkLogEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.SplunkLogs;
    }
}

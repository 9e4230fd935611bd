/*
 * Binds the repository to the ImportedWebSitesInfoes collection; all behavior comes from
 * DataBaseRepository.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class ImportedWebSitesInfoRepository : DataBaseRepository<ImportedWebSitesInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.ImportedWebSitesInfoes;
    }
}

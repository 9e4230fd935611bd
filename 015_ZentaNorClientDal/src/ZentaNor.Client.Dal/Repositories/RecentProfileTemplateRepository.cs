/*
 * Gives the generic DataBaseRepository base the RecentProfileTemplateEntity type and the
 * DatabaseCollectionNames.RecentProfileTemplates collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class RecentProfileTemplateRepository : DataBaseRepository<RecentProfileTemplateEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.RecentProfileTemplates;
    }
}

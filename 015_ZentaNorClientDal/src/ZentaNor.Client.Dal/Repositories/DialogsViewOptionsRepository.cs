/*
 * Keeps dialog view options in the UISettings collection; all behavior is inherited.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class DialogsViewOptionsRepository : DataBaseRepository<DialogViewOptionsEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.UISettings;
    }
}

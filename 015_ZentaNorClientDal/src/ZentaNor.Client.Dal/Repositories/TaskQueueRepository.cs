/*
 * Gives the generic DataBaseRepository base the TaskQueueEntity type and the
 * DatabaseCollectionNames.TaskQueueInfoes collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class TaskQueueRepository : DataBaseRepository<TaskQueueEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.TaskQueueInfoes;
    }
}

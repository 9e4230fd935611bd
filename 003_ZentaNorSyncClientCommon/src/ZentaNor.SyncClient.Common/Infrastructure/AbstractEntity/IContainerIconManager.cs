/*
 * Declares one method that changes a container folder's icon according to its NdSyncContainerType.
 */
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IContainerIconManager
    {
        void ChangeContainerIcon(NdSyncContainerType containerType, string containerPath);
    }
}

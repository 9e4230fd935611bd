/*
 * Declares registering and updating a replica, and reading it back as NdSyncReplicaInfo.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncReplicaManager
    {
        void RegisterReplica();
        void UpdateReplica();
        NdSyncReplicaInfo GetReplica();
    }
}

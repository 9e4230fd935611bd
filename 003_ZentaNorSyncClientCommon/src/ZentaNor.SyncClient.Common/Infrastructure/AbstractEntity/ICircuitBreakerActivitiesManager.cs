/*
 * Declares how circuit-breaker activity records respond to three sync events: a push action, the
 * removal of a synced document and the removal of a container. Each call receives the
 * INdSyncStorage to work against.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerActivitiesManager
    {
        void ManageCircuitBreakerActivity(PushActionBase pushAction, INdSyncStorage ndSyncStorage);

        void ProcessSyncedDocumentRemoval(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage);

        void ProcessNdContainerRemoval(NdContainer ndContainer, INdSyncStorage ndSyncStorage);
    }
}

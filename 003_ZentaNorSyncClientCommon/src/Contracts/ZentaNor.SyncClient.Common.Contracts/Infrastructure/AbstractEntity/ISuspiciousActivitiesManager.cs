/*
 * Declares checks over push actions: whether one is suspicious, handling it with an out flag that
 * says whether the circuit breaker should trigger, recording its result, and deciding from a batch
 * of push action infos whether to trigger. It also covers removal of synced documents and
 * reloading the criteria.
 */
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ISuspiciousActivitiesManager
    {
        bool CheckIfSuspiciousActivity(PushActionBase pushAction);
        void ManageSuspiciousActivity(PushActionBase pushAction, INdSyncStorage ndSyncStorage,
            out bool shouldCircuitBreakerBeTriggered);
        void ProcessPushActionResult(PushActionBase pushAction, PushActionResult pushActionResult,
            INdSyncStorage ndSyncStorage);
        bool CheckIfCircuitBreakerShouldBeTriggered(IEnumerable<PushActionInfo> pushActionInfos);
        void ProcessSyncedDocumentRemoval(SyncItem documentSyncItem, bool isDocumentDeletedOnWeb, INdSyncStorage ndSyncStorage);
        void ReloadCircuitBreakerCriteria();
    }
}

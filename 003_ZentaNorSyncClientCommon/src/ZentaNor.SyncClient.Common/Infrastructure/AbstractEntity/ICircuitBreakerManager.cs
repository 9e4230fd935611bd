/*
 * Declares the circuit-breaker entry points around push synchronization. These are analysing a
 * batch of push action infos, managing a single push action against storage and deciding whether
 * it should run. They also include processing a push result and reacting to the removal of a
 * document or container.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICircuitBreakerManager
    {
        void AnalyzePushActions(IEnumerable<PushActionInfo> pushActionInfos);

        void ManageActivity(PushActionBase pushAction, INdSyncStorage ndSyncStorage);

        /// <summary>
        /// Returns whether the given push action should be executed.
        /// </summary>
        bool CheckIfShouldBeExecuted(PushActionBase pushAction);

        void ProcessPushActionResult(
            PushActionBase pushAction,
            PushActionResult pushActionResult,
            INdSyncStorage ndSyncStorage);

        /// <summary>
        /// Unlike ICircuitBreakerActivitiesManager, this takes a flag for deletion on the web side
        /// instead of a storage instance.
        /// </summary>
        void ProcessSyncedDocumentRemoval(SyncItem documentSyncItem, bool isDocumentDeletedOnWeb);

        void ProcessNdContainerRemoval(NdContainer ndContainer);
    }
}

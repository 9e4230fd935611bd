/*
 * Keeps the pending push actions. Infos come in through Add, actions go out one at a time through
 * TakePushAction, and each outcome comes back through ProcessPushActionResult. The Check methods
 * query what is pending.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System.Collections.Generic;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public interface IPushActionsManager
    {
        /// <summary>
        /// A ManualResetEventSlim stays set until it is reset, so every thread waiting on it is
        /// released together.
        /// </summary>
        ManualResetEventSlim PushActionAvailableEvent { get; }
         
        bool CheckIfHasPushActions();
        bool CheckIfContainsFolderPushAction();
        bool CheckIfContainsPushActionFor(SyncItem trackedItem);
        void Add(IEnumerable<PushActionInfo> pushActionsInfo);
        void Clear();
        PushActionBase TakePushAction();
        void ProcessPushActionResult(PushActionBase pushAction, PushActionResult pushActionResult);
    }
}

/*
 * Holds delayed file push actions as a settable list of wrappers. Processing them takes an
 * IPushSynchronizer, whose EnqueueFromDelay accepts them back, and another method draws move
 * events from an action list.
 */
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public interface IPushSynchronizerHelper
    {
        List<PushActionInfoDelayWrapper> QueueOfDelayedFilePushActions { get; set; }

        void ProcessDelayedFilePushActionsQueue(IPushSynchronizer pushSynchronizer);

        void EnqueueDelayedFilePushAction(PushActionInfo pushActionInfo);
        IList<PushActionInfo> GetListWithMoveEventsFromCustomActionsList(List<PushActionInfo> pushActionInfo);
    }
}

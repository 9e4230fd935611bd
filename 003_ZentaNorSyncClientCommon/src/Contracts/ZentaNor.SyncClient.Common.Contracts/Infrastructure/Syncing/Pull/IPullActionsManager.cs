/*
 * Declares a pull action queue: producers Add batches and then call CompleteAdding, consumers take
 * one action at a time with a callback for when it is taken, and callers can wait until the queue
 * is empty.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull
{
    public interface IPullActionsManager
    {
        void WaitUntilEmpty(CancellationToken token);
        bool CheckIfHasAnyPullAction();
        void Add(IEnumerable<PullActionBase> pullActions);
        void CompleteAdding();
        PullActionBase GetPullActionToProcess(System.Action pullActionTakenAction, CancellationToken token);
    }
}

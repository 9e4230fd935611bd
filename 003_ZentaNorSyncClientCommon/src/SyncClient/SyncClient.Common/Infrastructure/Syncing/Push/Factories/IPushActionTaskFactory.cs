/*
 * Wraps a push action in a PushActionTaskBase that shares the overall push result, a semaphore
 * limiting parallel work, and the string-keyed map of tasks still running.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models.PushActionTasks;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System.Collections.Generic;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Factories
{
    public interface IPushActionTaskFactory
    {
         PushActionTaskBase GetPushActionTask(PushActionBase pushAction,
             PushSyncResult pushSyncResult,
             SemaphoreSlim multiThreadingSemaphore,
             Dictionary<string, PushActionTaskBase> ongoingPushActionsTasks);
    }
}

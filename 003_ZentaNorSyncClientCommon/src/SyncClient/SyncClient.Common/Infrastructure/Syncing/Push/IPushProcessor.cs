/*
 * Processes push actions under a cancellation token and reports them as one PushSyncResult.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public interface IPushProcessor
    {
        PushSyncResult ProcessPushActions(CancellationToken token);
    }
}

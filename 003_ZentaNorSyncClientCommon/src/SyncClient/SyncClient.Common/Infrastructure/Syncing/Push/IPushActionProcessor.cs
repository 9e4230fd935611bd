/*
 * Runs a single push action and returns its info paired with the result. The token defaults to
 * CancellationToken.None, which is never cancelled.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public interface IPushActionProcessor
    {
        PushActionInfoWithResult ProcessPushAction(PushActionBase pushAction, CancellationToken token = default(CancellationToken));
    }
}

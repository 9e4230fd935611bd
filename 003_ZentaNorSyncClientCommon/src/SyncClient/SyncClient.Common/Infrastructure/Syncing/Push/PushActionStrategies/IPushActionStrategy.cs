/*
 * Does the work of one push action and returns its PushActionResult. The token defaults to
 * CancellationToken.None.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies
{
    public interface IPushActionStrategy
    {
        PushActionResult Execute(CancellationToken token = default(CancellationToken));
    }
}

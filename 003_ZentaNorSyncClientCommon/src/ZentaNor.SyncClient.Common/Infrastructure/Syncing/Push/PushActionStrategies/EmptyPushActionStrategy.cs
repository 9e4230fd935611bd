/*
 * A strategy that does nothing when executed; it only carries the reason an action was not carried
 * out, and Execute returns a result without touching any item or storage.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies
{
    public class EmptyPushActionStrategy : IPushActionStrategy
    {
        public EmptyPushActionStrategy(PushActionSkipReason skipReason)
        {
            SkipReason = skipReason;
        }

        public PushActionSkipReason SkipReason { get; }

        public PushActionResult Execute(CancellationToken token = default)
        {
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true);
        }
    }
}

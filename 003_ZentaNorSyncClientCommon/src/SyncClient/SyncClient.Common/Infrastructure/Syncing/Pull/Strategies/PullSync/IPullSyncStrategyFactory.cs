/*
 * Hands out a PullSyncStrategyBase for each kind of pull pass. The parameterless methods give
 * passes not tied to one item. The others narrow a pass to a top-level container item, a single
 * document item or a collection of long-path items.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public interface IPullSyncStrategyFactory
    {
        PullSyncStrategyBase GetFullPullSyncStrategy();
        PullSyncStrategyBase GetCircuitBreakerPullSyncStrategy();
        PullSyncStrategyBase GetApplySyncListChangesPullSyncStrategy();
        PullSyncStrategyBase GetPartialPullSyncStrategy(SyncItem topLevelContainerSyncItem);
        PullSyncStrategyBase GetDocumentPullSyncStrategy(SyncItem documentSyncItem);
        PullSyncStrategyBase GetLongPathItemPullSyncStrategy(ICollection<LongPathItem> longPathItems);
        PullSyncStrategyBase GetRestorePullSyncStrategy();
    }
}

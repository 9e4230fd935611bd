/*
 * Hands out pull sync strategies resolved from the Unity container. Strategies that need input
 * (partial, document and long-path) are initialised with it before being returned. The full,
 * circuit-breaker, sync-list-changes and restore strategies are returned as resolved. Each method
 * only resolves and, where needed, initialises a strategy; nothing is executed here.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class PullSyncStrategyFactory : IPullSyncStrategyFactory
    {
        private readonly IUnityContainer unityContainer;

        public PullSyncStrategyFactory(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        public PullSyncStrategyBase GetFullPullSyncStrategy()
        {
            return unityContainer.Resolve<FullPullSyncStrategy>();
        }

        public PullSyncStrategyBase GetCircuitBreakerPullSyncStrategy()
        {
            return unityContainer.Resolve<CircuitBreakerPullSyncStrategy>();
        }

        public PullSyncStrategyBase GetApplySyncListChangesPullSyncStrategy()
        {
            return unityContainer.Resolve<ApplySyncListChangesPullSyncStrategy>();
        }

        public PullSyncStrategyBase GetPartialPullSyncStrategy(SyncItem topLevelContainerSyncItem)
        {
            // The strategy later reads this container item for both its user id and the tree it
            // synchronizes.
            return unityContainer.Resolve<PartialPullSyncStrategy>()
                .Initialize(topLevelContainerSyncItem);
        }

        public PullSyncStrategyBase GetDocumentPullSyncStrategy(SyncItem documentSyncItem)
        {
            return unityContainer.Resolve<DocumentPullSyncStrategy>()
                .Initialize(documentSyncItem);
        }

        public PullSyncStrategyBase GetLongPathItemPullSyncStrategy(ICollection<LongPathItem> longPathItems)
        {
            return unityContainer.Resolve<LongPathItemPullSyncStrategy>()
                .Initialize(longPathItems);
        }

        public PullSyncStrategyBase GetRestorePullSyncStrategy()
        {
            return unityContainer.Resolve<RestorePullSyncStrategy>();
        }
    }
}

/*
 * Builds a short pull sequence for the logged-in user. It queues the repositories that the
 * verifier reports as purged, then runs the completion step. It does no sync-list, tree or
 * change-list processing, and it has no wait step.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class CircuitBreakerPullSyncStrategy : PullSyncStrategyBase
    {
        private readonly IUnityContainer unityContainer;

        public CircuitBreakerPullSyncStrategy(IUserAdapter userAdapter, IUnityContainer unityContainer,
            IPullProcessor pullProcessor, IExceptionLogger exceptionLogger, IActionLogger actionLogger) : base(
            pullProcessor, exceptionLogger, actionLogger)
        {
            this.unityContainer = unityContainer;
            // The user id is fixed at construction from the adapter's logged-in user.
            UserId = userAdapter.GetLoggedInUserId();
        }

        protected override string UserId { get; }

        protected override IEnumerable<IPullSyncStep> GetPullSyncSteps()
        {
            var processPurgedRepositories = unityContainer.Resolve<ProcessPurgedRepositoriesSyncStep>();
            var detectCompletionSyncStep = unityContainer.Resolve<GettingSyncChangesCompletedSyncStep>();
            // Only two steps run: purged repositories first, then completion detection.
            return new IPullSyncStep[]
            {
                processPurgedRepositories,
                detectCompletionSyncStep
            };
        }
    }
}

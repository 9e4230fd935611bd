/*
 * Builds the ordered pull steps for applying changes to the logged-in user's sync list. The steps
 * run in this order: sync-list operations, container tree changes, then change lists for the
 * containers that the added-synchronized-containers provider yields, and finally the completion
 * step. One wait step instance is placed between the first three stages, so the pull processor
 * finishes the actions queued by one stage before the next stage runs.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class ApplySyncListChangesPullSyncStrategy : PullSyncStrategyBase
    {
        private readonly IUnityContainer unityContainer;

        public ApplySyncListChangesPullSyncStrategy(IPullProcessor pullProcessor, IExceptionLogger exceptionLogger,
            IUserAdapter userAdapter, IUnityContainer unityContainer, IActionLogger actionLogger) : base(pullProcessor,
            exceptionLogger, actionLogger)
        {
            this.unityContainer = unityContainer;
            // The user id is read once, here, and is reused for every later call to
            // GetPullSyncSteps.
            UserId = userAdapter.GetLoggedInUserId();
        }

        protected override string UserId { get; }

        protected override IEnumerable<IPullSyncStep> GetPullSyncSteps()
        {
            var processSyncListChangesSyncStep = unityContainer.Resolve<ProcessSyncListChangesSyncStep>();
            var processContainersTreesChangesSyncStep = unityContainer.Resolve<ProcessContainersTreesChangesSyncStep>();
            var waitUntilAllPullActionsProcessedSyncStep = unityContainer.Resolve<WaitUntilAllPullActionsProcessedSyncStep>();
            var detectCompletionSyncStep = unityContainer.Resolve<GettingSyncChangesCompletedSyncStep>();
            // The provider gets both the pull processor and the user id, and the change-lists step
            // is then bound to that provider.
            var addedSynchronizedContainersToSynchronizeProvider = unityContainer.Resolve<AddedSynchronizedContainersToSynchronizeProvider>().Initialize(PullProcessor, UserId);
            var processAddedOrModifiedContainersChangeListsSyncStep = unityContainer.Resolve<ProcessContainersChangeListsSyncStep>().Initialize(addedSynchronizedContainersToSynchronizeProvider);

            // The same wait instance appears twice. Moving or removing a wait lets the next stage
            // run while actions from the previous stage are still queued.
            return new IPullSyncStep[]
            {
                processSyncListChangesSyncStep,
                waitUntilAllPullActionsProcessedSyncStep,
                processContainersTreesChangesSyncStep,
                waitUntilAllPullActionsProcessedSyncStep,
                processAddedOrModifiedContainersChangeListsSyncStep,
                detectCompletionSyncStep
            };
        }
    }
}

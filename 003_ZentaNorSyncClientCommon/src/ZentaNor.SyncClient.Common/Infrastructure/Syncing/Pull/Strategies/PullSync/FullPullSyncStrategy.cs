/*
 * Builds the broadest pull sequence for the logged-in user. It queues sync-list operations,
 * container tree changes, saved change commands, and then change lists for all synchronized
 * containers. A wait step follows each of the first three stages, so each stage's queued actions
 * are processed before the next stage starts. A completion step closes the run.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class FullPullSyncStrategy : PullSyncStrategyBase
    {
        private readonly IUnityContainer unityContainer;

        public FullPullSyncStrategy(IUserAdapter userAdapter, IUnityContainer unityContainer,
            IPullProcessor pullProcessor, IExceptionLogger exceptionLogger, IActionLogger actionLogger) : base(
            pullProcessor, exceptionLogger, actionLogger)
        {
            this.unityContainer = unityContainer;
            // The user id is captured once from the adapter and is used both by the base class and
            // by the provider initialization below.
            UserId = userAdapter.GetLoggedInUserId();
        }

        protected override string UserId { get; }

        protected override IEnumerable<IPullSyncStep> GetPullSyncSteps()
        {
            var processSyncListChangesSyncStep = unityContainer.Resolve<ProcessSyncListChangesSyncStep>();
            var processContainersTreesChangesSyncStep = unityContainer.Resolve<ProcessContainersTreesChangesSyncStep>();
            var processSavedChangesSyncStep = unityContainer.Resolve<ProcessSavedChangesSyncStep>();
            var waitUntilAllPullActionsProcessedSyncStep =
                unityContainer.Resolve<WaitUntilAllPullActionsProcessedSyncStep>();
            // This provider is initialized with the user id only. The added-containers provider in
            // the sync-list strategy also takes the pull processor.
            var allSynchronizedContainers = unityContainer.Resolve<AllSynchronizedContainersToSynchronizeProvider>()
                .Initialize(UserId);
            var processContainersChangeListsSyncStep =
                unityContainer.Resolve<ProcessContainersChangeListsSyncStep>().Initialize(
                    allSynchronizedContainers);
            var detectCompletionSyncStep = unityContainer.Resolve<GettingSyncChangesCompletedSyncStep>();

            // There are three waits here, one after each stage that queues actions, including the
            // saved-changes stage. The change-lists stage is followed directly by completion
            // detection.
            return new IPullSyncStep[]
            {
                processSyncListChangesSyncStep,
                waitUntilAllPullActionsProcessedSyncStep,
                processContainersTreesChangesSyncStep,
                waitUntilAllPullActionsProcessedSyncStep,
                processSavedChangesSyncStep,
                waitUntilAllPullActionsProcessedSyncStep,
                processContainersChangeListsSyncStep,
                detectCompletionSyncStep
            };
        }
    }
}

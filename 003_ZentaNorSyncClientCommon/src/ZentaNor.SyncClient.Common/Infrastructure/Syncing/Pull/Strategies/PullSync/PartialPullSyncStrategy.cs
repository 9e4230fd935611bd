/*
 * Pull strategy limited to the tree under one container sync item. After Initialize sets that
 * container, the steps run in order. First, the changes of that specific tree are processed by its
 * EnvelopeId. Next, a wait step waits until all pull actions have been processed. Then container
 * change lists are processed from a provider scoped to the same container. Finally, the completion
 * step runs. Change lists are therefore processed only after the wait step has returned.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class PartialPullSyncStrategy : PullSyncStrategyBase
    {
        private readonly IUnityContainer unityContainer;

        private SyncItem containerSyncItem;

        public PartialPullSyncStrategy(IUnityContainer unityContainer, IPullProcessor pullProcessor, IExceptionLogger exceptionLogger, IActionLogger actionLogger) : base(pullProcessor, exceptionLogger, actionLogger)
        {
            this.unityContainer = unityContainer;
        }

        /// <summary>
        /// Reads the container passed to Initialize, so Initialize must be called before Execute.
        /// </summary>
        protected override string UserId => containerSyncItem.UserId;

        public PartialPullSyncStrategy Initialize(SyncItem topContainerToSync)
        {
            containerSyncItem = topContainerToSync;

            return this;
        }

        protected override IEnumerable<SyncSteps.IPullSyncStep> GetPullSyncSteps()
        {
            var processSpecificContainerTreeChangesSyncStep = unityContainer.Resolve<SyncSteps.ProcessSpecificContainerTreeChangesSyncStep>()
                .Initialize(containerSyncItem.EnvelopeId);
            var waitUntilAllPullActionsProcessedSyncStep = unityContainer.Resolve<SyncSteps.WaitUntilAllPullActionsProcessedSyncStep>();
            // The provider is initialised with the same container item, so the change-list step
            // works on containers from that tree.
            var containersToSynchronizeProvider = unityContainer.Resolve<SpecificContainerTreeContainersToSynchronizeProvider>()
                .Initialize(containerSyncItem);
            var processOfflineChangesSyncStep = unityContainer.Resolve<SyncSteps.ProcessContainersChangeListsSyncStep>()
                .Initialize(containersToSynchronizeProvider);
            var gettingSyncChangesCompletedSyncStep = unityContainer.Resolve<SyncSteps.GettingSyncChangesCompletedSyncStep>();

            var pullSyncSteps = new SyncSteps.IPullSyncStep[]
            {
                processSpecificContainerTreeChangesSyncStep,
                waitUntilAllPullActionsProcessedSyncStep,
                processOfflineChangesSyncStep,
                gettingSyncChangesCompletedSyncStep
            };

            return pullSyncSteps;
        }
    }
}

/*
 * Pull strategy that runs the step for processing saved changes and then the completion step. Its
 * user id is fixed at construction from the logged-in user rather than taken from an item, so no
 * Initialize call is needed.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class RestorePullSyncStrategy : PullSyncStrategyBase
    {
        private readonly IUnityContainer unityContainer;

        public RestorePullSyncStrategy(IUserAdapter userAdapter, IUnityContainer unityContainer, IPullProcessor pullProcessor, IExceptionLogger exceptionLogger, IActionLogger actionLogger) : base(pullProcessor, exceptionLogger, actionLogger)
        {
            this.unityContainer = unityContainer;

            // Read once here, so a different user logging in later does not change the id this
            // instance passes to its steps.
            UserId = userAdapter.GetLoggedInUserId();
        }

        protected override string UserId { get; }

        protected override IEnumerable<IPullSyncStep> GetPullSyncSteps()
        {
            var processSavedChangesSyncStep = unityContainer.Resolve<ProcessSavedChangesSyncStep>();
            var gettingSyncChangesCompletedSyncStep = unityContainer.Resolve<GettingSyncChangesCompletedSyncStep>();

            var pullSyncSteps = new IPullSyncStep[]
            {
                processSavedChangesSyncStep,
                gettingSyncChangesCompletedSyncStep
            };

            return pullSyncSteps;
        }
    }
}

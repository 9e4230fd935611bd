/*
 * Pull strategy for items whose paths were too long and have been renamed. Initialize receives the
 * collection of such items, and the same collection reference is passed to both item-related
 * steps. The steps run in a fixed order: process the renamed items, delete their processed change
 * commands, then run the completion step.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class LongPathItemPullSyncStrategy : PullSyncStrategyBase
    {
        private readonly IUnityContainer unityContainer;

        private ICollection<LongPathItem> renamedLongPathItems;

        public LongPathItemPullSyncStrategy(IUnityContainer unityContainer, IPullProcessor pullProcessor,
            IExceptionLogger exceptionLogger, IActionLogger actionLogger) : base(pullProcessor, exceptionLogger, actionLogger)
        {
            this.unityContainer = unityContainer;
        }

        /// <summary>
        /// Takes the user id from the first item. An empty collection gives null, and calling this
        /// before Initialize throws because the collection is still null.
        /// </summary>
        protected override string UserId => renamedLongPathItems
            .FirstOrDefault()?.UserId;

        public LongPathItemPullSyncStrategy Initialize(ICollection<LongPathItem> longPathItemsToSynchronize)
        {
            renamedLongPathItems = longPathItemsToSynchronize;

            return this;
        }

        /// <summary>
        /// Steps are resolved anew on each call, but the base class calls this method only once per
        /// strategy instance.
        /// </summary>
        protected override IEnumerable<SyncSteps.IPullSyncStep> GetPullSyncSteps()
        {
            var processRenamedLongPathItemsSyncStep = unityContainer.Resolve<SyncSteps.ProcessRenamedLongPathItemsSyncStep>()
                .Initialize(renamedLongPathItems);
            var deleteProcessedLongPathItemChangeCommandsSyncStep = unityContainer.Resolve<SyncSteps.DeleteProcessedLongPathItemChangeCommandsSyncStep>()
                .Initialize(renamedLongPathItems);
            var gettingSyncChangesCompletedSyncStep = unityContainer.Resolve<SyncSteps.GettingSyncChangesCompletedSyncStep>();

            var pullSyncSteps = new SyncSteps.IPullSyncStep[]
            {
                processRenamedLongPathItemsSyncStep,
                deleteProcessedLongPathItemChangeCommandsSyncStep,
                gettingSyncChangesCompletedSyncStep
            };

            return pullSyncSteps;
        }
    }
}

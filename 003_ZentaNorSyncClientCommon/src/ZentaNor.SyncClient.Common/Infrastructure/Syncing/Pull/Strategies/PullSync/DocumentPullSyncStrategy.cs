/*
 * Builds a pull sequence for a single document. Initialize must be called before the steps are
 * built or UserId is read, because both read the stored sync item. The document step fetches and
 * queues that document's changes, then the completion step runs.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.PullSync
{
    public class DocumentPullSyncStrategy : PullSyncStrategyBase
    {
        private readonly IUnityContainer unityContainer;
        /// <summary>
        /// This is set only by Initialize. Until then it is null, and reading UserId or building
        /// the steps dereferences it.
        /// </summary>
        private SyncItem documentSyncItem;

        public DocumentPullSyncStrategy(IUnityContainer unityContainer, IPullProcessor pullProcessor,
            IExceptionLogger exceptionLogger, IActionLogger actionLogger) : base(pullProcessor, exceptionLogger,
            actionLogger) => this.unityContainer = unityContainer;

        /// <summary>
        /// The user comes from the document's sync item, not from the logged-in user as in the
        /// other strategies.
        /// </summary>
        protected override string UserId => documentSyncItem.UserId;

        /// <summary>
        /// Returns this, so a resolved strategy can be initialized in one expression.
        /// </summary>
        public DocumentPullSyncStrategy Initialize(SyncItem documentToSynchronize)
        {
            documentSyncItem = documentToSynchronize;
            return this;
        }

        protected override IEnumerable<IPullSyncStep> GetPullSyncSteps()
        {
            // The step receives the same sync item, so it fetches changes for this document only.
            var processDocumentChangesSyncStep = unityContainer.Resolve<ProcessDocumentChangesSyncStep>()
                .Initialize(documentSyncItem);
            var detectCompletionSyncStep = unityContainer.Resolve<GettingSyncChangesCompletedSyncStep>();

            return new IPullSyncStep[]
            {
                processDocumentChangesSyncStep,
                detectCompletionSyncStep
            };
        }
    }
}

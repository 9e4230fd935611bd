/*
 * Fetches change commands for the single document set through Initialize and queues them on the
 * pull processor. Execute returns whether that fetch succeeded.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class ProcessDocumentChangesSyncStep : IPullSyncStep
    {
        private readonly IChangeListProvider changeListProvider;
        private SyncItem documentSyncItem;

        public ProcessDocumentChangesSyncStep(IChangeListProvider changeListProvider) =>
            this.changeListProvider = changeListProvider;

        /// <summary>
        /// Must be called before Execute. Otherwise documentSyncItem is null when it is passed to
        /// the provider.
        /// </summary>
        public ProcessDocumentChangesSyncStep Initialize(SyncItem documentToSync)
        {
            documentSyncItem = documentToSync;
            return this;
        }

        /// <summary>
        /// The userId and token parameters are unused. The step's success is the IsSuccessful flag
        /// of the chained result.
        /// </summary>
        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token) =>
            changeListProvider
                .GetDocumentChanges(documentSyncItem)
                .ContinueWith(documentChanges =>
                {
                    pullProcessor.Add(documentChanges);
                })
                .IsSuccessful;
    }
}

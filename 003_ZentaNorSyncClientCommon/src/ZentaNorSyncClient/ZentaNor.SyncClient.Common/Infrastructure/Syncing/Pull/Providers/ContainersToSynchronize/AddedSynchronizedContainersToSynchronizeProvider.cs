/*
 * Picks the user's synchronized containers from storage that the pull processor's results report
 * as newly created. Initialize must be called first to supply the processor and user id. The
 * returned instance is then used through the base's GetContainersToSynchronize, which filters and
 * projects these items.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize
{
    public class AddedSynchronizedContainersToSynchronizeProvider:ContainersToSynchronizeProviderBase
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;

        private IPullProcessor pullProcessor;
        private string userId;

        public AddedSynchronizedContainersToSynchronizeProvider(IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, INdSyncStorageProvider ndSyncStorageProvider):base(envelopeIdToNdSyncContainerTypeConverter)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
        }

        public AddedSynchronizedContainersToSynchronizeProvider Initialize(IPullProcessor pullProcessor, string userId)
        {
            this.pullProcessor = pullProcessor;
            this.userId = userId;

            return this;
        }

        protected override IEnumerable<SyncItem> GetContainers()
        {
            // Only Create results for containers count, and their envelope ids become the join
            // keys.
            var addedContainerIds = pullProcessor.Result
                .Where(CheckIfCreateContainerPullActionResult)
                .Select(result => result.TargetItemEnvelopeId)
                .ToList();

            // With no created containers, storage is never opened.
            if (!addedContainerIds.Any())
            {
                return Enumerable.Empty<SyncItem>();
            }

            // Inner join: stored containers without a matching id are dropped, and a stored
            // container repeats once per duplicate id in the results. The join runs lazily, but
            // the storage list is already loaded.
            return GetSynchronizedContainersFromStorage()
                .Join(addedContainerIds,
                    containerSyncItem => containerSyncItem.EnvelopeId,
                    createdContainerEnvelopeId => createdContainerEnvelopeId,
                    (containerSyncItem, _) => containerSyncItem);
        }

        private bool CheckIfCreateContainerPullActionResult(PullActionResult pullActionResult)
        {
            return pullActionResult.PullActionType == PullActionType.Create && pullActionResult.IsContainer;
        }

        private IEnumerable<SyncItem> GetSynchronizedContainersFromStorage()
        {
            // ToList runs the query before the storage is disposed at the end of the using block.
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return ndSyncStorage.SyncItems.GetSynchronizedContainers(userId)
                    .ToList();
            }
        }
    }
}

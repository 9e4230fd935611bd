/*
 * Supplies a given container together with its sub-containers from storage as the base's source
 * list. Initialize must set the top-level sync item before GetContainersToSynchronize is called.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize
{
    public class SpecificContainerTreeContainersToSynchronizeProvider:ContainersToSynchronizeProviderBase
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;

        private SyncItem topLevelContainerSyncItem;

        public SpecificContainerTreeContainersToSynchronizeProvider(IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, INdSyncStorageProvider ndSyncStorageProvider):base(envelopeIdToNdSyncContainerTypeConverter)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
        }

        public SpecificContainerTreeContainersToSynchronizeProvider Initialize(SyncItem topLevelTreeContainerSyncItem)
        {
            topLevelContainerSyncItem = topLevelTreeContainerSyncItem;

            return this;
        }

        protected override IEnumerable<SyncItem> GetContainers()
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // ToList loads the items while storage is open. The base's workspace filter then
                // applies to the top item and to each sub-container alike.
                return ndSyncStorage.SyncItems.GetSynchonizedContainerWithItsSubContainers(topLevelContainerSyncItem)
                    .ToList();
            }
        }
    }
}

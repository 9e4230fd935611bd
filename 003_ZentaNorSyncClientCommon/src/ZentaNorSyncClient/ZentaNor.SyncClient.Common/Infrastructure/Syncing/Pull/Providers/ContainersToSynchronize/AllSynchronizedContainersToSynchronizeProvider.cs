/*
 * Supplies every synchronized container of one user from storage as the base's source list.
 * Initialize must set the user id before GetContainersToSynchronize is called.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize
{
    public class AllSynchronizedContainersToSynchronizeProvider:ContainersToSynchronizeProviderBase
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;

        private string userId;

        public AllSynchronizedContainersToSynchronizeProvider(IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, INdSyncStorageProvider ndSyncStorageProvider):base(envelopeIdToNdSyncContainerTypeConverter)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
        }

        public AllSynchronizedContainersToSynchronizeProvider Initialize(string userId)
        {
            this.userId = userId;

            return this;
        }

        protected override IEnumerable<SyncItem> GetContainers()
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // ToList loads the results inside the using block, because the storage is disposed
                // when the method returns.
                return ndSyncStorage.SyncItems.GetSynchronizedContainers(userId)
                    .ToList();
            }
        }
    }
}

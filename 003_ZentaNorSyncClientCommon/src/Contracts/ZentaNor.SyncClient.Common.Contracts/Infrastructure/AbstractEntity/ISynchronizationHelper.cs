/*
 * Declares a cancellable fill of the sync list up to a limit for containers, and a per-container
 * check of that limit against storage.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ISynchronizationHelper
    {
        void FillSyncListUpToLimitForContainers(CancellationToken cancellationToken);
        bool DoesContainerSyncedDocumentsCountExceedLimitation(SyncItem containerSyncItem, INdSyncStorage ndSyncStorage);
    }
}

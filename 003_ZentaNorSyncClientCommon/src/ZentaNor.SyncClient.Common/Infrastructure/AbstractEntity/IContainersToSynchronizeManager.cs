/*
 * Declares the set of containers to synchronize. It can be repopulated for a user, enumerated,
 * extended with one or many SyncItem records, and emptied by SyncItem, by ContainerToSynchronize
 * or all at once. HasContainersToSynchronize reports whether the set holds anything.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IContainersToSynchronizeManager
    {
        bool HasContainersToSynchronize { get; }

        void RepopulateContainersToSynchronize(string userId);

        IEnumerable<ContainerToSynchronize> GetContainersToSynchronize();

        void AddContainerToSynchronize(SyncItem synchronizedContainerSyncItem);

        void AddContainersToSynchronize(IEnumerable<SyncItem> synchronizedContainerSyncItems);

        void RemoveContainer(SyncItem containerSyncItem);

        void RemoveContainer(ContainerToSynchronize containerToSynchronize);

        void RemoveAllContainers();
    }
}

/*
 * Applies a rename of a tracked container to local storage: it sets the container's new name,
 * rebuilds its local path under its parent, pushes that path down to child containers, renames the
 * first synchronized sync item with the same envelope id and user, and rewrites the paths of sync
 * items under the old folder. Initialize must be called before Execute.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.IO;
using System.Linq;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.CircuitBreakerActivity
{
    public class RenameTrackedNdContainerPushActionStrategy : IPushActionStrategy
    {
        NdContainer renamedNdContainer;
        string containerNewName;
        INdSyncStorage ndSyncStorage;

        public RenameTrackedNdContainerPushActionStrategy Initialize(NdContainer ndContainer, string containerNewName, INdSyncStorage ndSyncStorage)
        {
            this.renamedNdContainer = ndContainer;
            this.containerNewName = containerNewName;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            var oldContainerPath = renamedNdContainer.ContainerLocalPath;
            renamedNdContainer.LocalName = containerNewName;
            // The new path is the parent's path joined with the new name, e.g. parent
            // C:\Sync\Cases and name Q3 give C:\Sync\Cases\Q3; it must be set before the
            // child-container update below reads it.
            renamedNdContainer.ContainerLocalPath = Path.Combine(renamedNdContainer.ParentContainer.ContainerLocalPath, renamedNdContainer.LocalName);

            ndSyncStorage.NdContainers.UpdateChildNdContainersPaths(renamedNdContainer);

            var updatedSyncItem = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(renamedNdContainer.EnvelopeId, renamedNdContainer.UserId)
                .FirstOrDefault();
            if (updatedSyncItem != null)
            {
                updatedSyncItem.LocalName = containerNewName;
            }

            ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(oldContainerPath, renamedNdContainer.ContainerLocalPath, renamedNdContainer.UserId);

            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: false);
        }
    }
}

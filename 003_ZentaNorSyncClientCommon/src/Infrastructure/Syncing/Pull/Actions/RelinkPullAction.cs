/*
 * Handles a relink pull command by marking a stored container as linked again. The container is
 * found by the command's user and item id, and the action is skipped with a recorded reason when
 * it is missing or already linked. Otherwise the link manager switches the linked status and
 * returns sync items. For the synchronized ones, containers are queued for synchronization, while
 * documents get a fresh update time and go to the recently synced documents adapter.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class RelinkPullAction : ContainerPullActionBase
    {
        private readonly INdContainerLinkManager ndContainerLinkManager;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly IContainersToSynchronizeManager containersToSynchronizeManager;

        public RelinkPullAction(IUnityContainer unityContainer, IActionLogger actionLogger,
            IExceptionLogger exceptionLogger, INdContainerLinkManager ndContainerLinkManager,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IContainersToSynchronizeManager containersToSynchronizeManager,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter)
            : base(unityContainer, actionLogger, exceptionLogger, envelopeIdToNdSyncContainerTypeConverter)
        {
            this.ndContainerLinkManager = ndContainerLinkManager;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.containersToSynchronizeManager = containersToSynchronizeManager;
        }

        public override PullActionType Type => PullActionType.Relink;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            var ndContainerToRelink = ndSyncStorage.NdContainers.Find(this.ChangeCommand.UserId, this.ChangeCommand.ItemId);
            if (this.CheckIfActionShouldBeSkipped(ndContainerToRelink)) return;

            // Only synchronized items are handled; Where is deferred, so the filter runs as the
            // loop enumerates the manager's result.
            var syncedSyncItemsToRelink = this.ndContainerLinkManager.ChangeLinkedStatus(ndContainerToRelink, ndSyncStorage, isLinked: true)
                .Where(i => i.IsSynchronized);
            foreach (var syncItemToRelink in syncedSyncItemsToRelink)
            {
                // Container items go to the synchronize manager and skip the document steps below.
                if (syncItemToRelink.IsContainer)
                {
                    this.containersToSynchronizeManager.AddContainerToSynchronize(syncItemToRelink);
                    continue;
                }

                // Stamped before the adapter call, so RelinkDocument receives the item with the
                // new update time.
                syncItemToRelink.LastUpdatedDateUtc = System.DateTime.UtcNow;
                this.recentlySyncedDocumentsAdapter.RelinkDocument(syncItemToRelink);
            }
        }

        /// <summary>
        /// Sets a skip reason for a missing or already linked container and returns the base
        /// IsSkipped; when neither case applies, the reason is left untouched.
        /// </summary>
        private bool CheckIfActionShouldBeSkipped(NdContainer ndContainerToRelink)
        {
            if (ndContainerToRelink == null)
            {
                this.SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
            }
            else if (ndContainerToRelink.IsLinked)
            {
                this.SkipReason = PullActionSkipReason.ContainerAlreadyLinked;
            }

            return this.IsSkipped;
        }
    }
}

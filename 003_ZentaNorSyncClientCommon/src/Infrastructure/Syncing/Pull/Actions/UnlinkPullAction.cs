/*
 * Handles an unlink pull command by marking a stored container as unlinked. The container is found
 * by the command's user and item id, and the action is skipped with a recorded reason when it is
 * missing or already unlinked. Otherwise the link manager switches the linked status to false and
 * returns sync items. For the synchronized ones, containers are removed from the containers to
 * synchronize, while documents get a fresh update time and go to the recently synced documents
 * adapter, the reverse of the relink action.
 */
using System;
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
    public class UnlinkPullAction : ContainerPullActionBase
    {
        private readonly INdContainerLinkManager ndContainerLinkManager;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly IContainersToSynchronizeManager containersToSynchronizeManager;

        public UnlinkPullAction(IUnityContainer unityContainer, IActionLogger actionLogger,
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

        public override PullActionType Type => PullActionType.Unlink;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            var ndContainerToUnlink = ndSyncStorage.NdContainers.Find(this.ChangeCommand.UserId, this.ChangeCommand.ItemId);
            if (this.CheckIfActionShouldBeSkipped(ndContainerToUnlink)) return;

            // Only synchronized items are handled; Where is deferred, so the filter runs as the
            // loop enumerates.
            var syncedSyncItemsInUnlinkingContainerTree = this.ndContainerLinkManager.ChangeLinkedStatus(ndContainerToUnlink,
                    ndSyncStorage, isLinked: false)
                .Where(syncItem => syncItem.IsSynchronized);
            foreach (var syncItemsInUnlinkedContainer in syncedSyncItemsInUnlinkingContainerTree)
            {
                // Container items are taken off the synchronize list and skip the document steps
                // below.
                if (syncItemsInUnlinkedContainer.IsContainer)
                {
                    this.containersToSynchronizeManager.RemoveContainer(syncItemsInUnlinkedContainer);
                    continue;
                }

                // Stamped before the adapter call, so UnlinkDocument receives the item with the
                // new update time.
                syncItemsInUnlinkedContainer.LastUpdatedDateUtc = System.DateTime.UtcNow;
                this.recentlySyncedDocumentsAdapter.UnlinkDocument(syncItemsInUnlinkedContainer);
            }
        }

        /// <summary>
        /// Sets a skip reason for a missing container or one already unlinked, then returns the
        /// base IsSkipped; when neither case applies, the reason is left untouched.
        /// </summary>
        private bool CheckIfActionShouldBeSkipped(NdContainer ndContainerToUnlink)
        {
            if (ndContainerToUnlink == null)
            {
                this.SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
            }
            else if (ndContainerToUnlink.IsLinked == false)
            {
                this.SkipReason = PullActionSkipReason.ContainerAlreadyUnlinked;
            }

            return this.IsSkipped;
        }
    }
}

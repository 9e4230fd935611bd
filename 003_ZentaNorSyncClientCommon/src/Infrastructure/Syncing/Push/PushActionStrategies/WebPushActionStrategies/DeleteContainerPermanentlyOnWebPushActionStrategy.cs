/*
 * Deletes a synchronized folder on the server and then clears its local records. Initialize must
 * be called first, because ContainerSyncItem, NdSyncStorage and the relative path are all taken
 * from it. ExecutePushActionOnWeb sends DeleteItem with the envelope id and IsForceDelete. On
 * success, the folder's SyncItem and its tracked child items are removed through a synchronization
 * action, the container rows and their child containers are deleted, and the in-memory trackers
 * are updated. On failure, a notification is chosen by status and the container is restored
 * through ISyncItemRestorer.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Properties;
using System.Data.Entity.Core.Objects;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class DeleteContainerPermanentlyOnWebPushActionStrategy : WebPushActionStrategy<OperationResult>
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly ISyncItemRestorer syncItemRestorer;
        private readonly INotificationProvider notificationProvider;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly IContainersToSynchronizeManager containersToSynchronizeManager;
        private readonly IActionLogger actionLogger;
        /// <summary>
        /// Creates the action that wraps the SyncItem removal and SaveChanges in
        /// DeleteFolderSyncItemAndItsChildSyncItems.
        /// </summary>
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        /// <summary>
        /// Captured in Initialize; used only in log lines and the default error message.
        /// </summary>
        private string folderRelativePath;

        public DeleteContainerPermanentlyOnWebPushActionStrategy(INdSyncClient ndSyncClient, ISyncItemRestorer syncItemRestorer,
            INotificationProvider notificationProvider, IActionLogger actionLogger, IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IContainersToSynchronizeManager containersToSynchronizeManager, ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.ndSyncClient = ndSyncClient;
            this.syncItemRestorer = syncItemRestorer;
            this.notificationProvider = notificationProvider;
            this.actionLogger = actionLogger;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.containersToSynchronizeManager = containersToSynchronizeManager;
            this.synchronizationFactory = synchronizationFactory;
        }

        protected INdSyncStorage NdSyncStorage { get; private set; }

        protected SyncItem ContainerSyncItem { get; private set; }

        /// <summary>
        /// True here; subclasses override it with false to send a non-forced delete.
        /// </summary>
        protected virtual bool IsForceDelete => true;

        #region Initialize

        public DeleteContainerPermanentlyOnWebPushActionStrategy Initialize(SyncItem containerSyncItem, INdSyncStorage ndSyncStorage)
        {
            ContainerSyncItem = containerSyncItem;
            NdSyncStorage = ndSyncStorage;
            folderRelativePath = containerSyncItem.RelativePath;

            return this;
        }

        #endregion

        public override OperationResult ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.DeletingFolderOnServerStartedFormat, folderRelativePath);

            var resultOfDeletingFolder = ndSyncClient.CallRestSafely(client => client.DeleteItem(ContainerSyncItem.EnvelopeId, false, IsForceDelete));

            return resultOfDeletingFolder;
        }

        public override void HandleSuccessfulResult(OperationResult deletionSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.DeletingFolderOnServerSucceededFormat, folderRelativePath);

            // SyncItems are removed before the NdContainer rows, and both removals use the
            // envelope id and user id of the same container item.
            DeleteFolderSyncItemAndItsChildSyncItems();
            NdSyncStorage.NdContainers.DeleteContainerWithChildrenContainers(ContainerSyncItem.EnvelopeId, ContainerSyncItem.UserId);
        }

        private void DeleteFolderSyncItemAndItsChildSyncItems()
        {
            var syncItemsToDelete = new List<SyncItem> {ContainerSyncItem};

            // The children are looked up by the container's relative path and limited to the same
            // user.
            var childSyncItems = NdSyncStorage.SyncItems.GetTrackedChildItemsByPath(ContainerSyncItem.RelativePath, ContainerSyncItem.UserId);

            syncItemsToDelete.AddRange(childSyncItems);

            // The removal and save run inside a synchronization action created from this model,
            // with RefreshMode.StoreWins passed along with the entity type SyncItem.
            var model = new SynchronizationActionModel().InitModel(NdSyncStorage, typeof(SyncItem),
                () =>
                {
                    NdSyncStorage.SyncItems.RemoveRange(syncItemsToDelete);
                    NdSyncStorage.SaveChanges();
                },
                RefreshMode.StoreWins);

            var syncAction = synchronizationFactory.CreateSynchronizationAction(model);

            syncAction.RunAction();

            // The in-memory list is still used after the database removal. Containers leave the
            // set of containers to synchronize. Synchronized documents are stamped with PushSync
            // and the current UTC time before being deleted from the recently synced list.
            // Documents that are not synchronized are skipped.
            foreach (var syncItem in syncItemsToDelete)
            {
                if (syncItem.IsContainer)
                {
                    containersToSynchronizeManager.RemoveContainer(syncItem);
                }
                else if (syncItem.IsSynchronized)
                {
                    syncItem.ModificationSource = ModificationSourceEntity.PushSync;
                    syncItem.LastUpdatedDateUtc = System.DateTime.UtcNow;
                    recentlySyncedDocumentsAdapter.DeleteDocument(syncItem);
                }
            }
        }

        public override void HandleNotSuccessfulResult(OperationResult notSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.DeletingFolderOnServerFailedFormat, folderRelativePath);

            var operationResult = notSuccessfulResult;

            var itemName = ContainerSyncItem.LocalName;

            // DoNotHaveRight gives a warning and a retention-policy violation gives an error. Any
            // other status gives a warning with the folder's relative path.
            switch (operationResult.Status)
            {
                case Rest.Contracts.Enums.OperationStatus.DoNotHaveRight:
                    notificationProvider.ShowWarningBalloonMessageForItem(itemName, Resources.DoNotHaveRightMessage);
                    break;
                case Rest.Contracts.Enums.OperationStatus.RetentionPeriodPolicyViolation:
                    notificationProvider.ShowErrorBalloonMessageForItem(itemName, Resources.DeletionsAreNotPermittedMessage);
                    break;
                default:
                    string errorMessage = string.Format(Resources.DeleteFolderOnServerFailedMessageFormat, folderRelativePath);
                    notificationProvider.ShowWarningBalloonMessageForItem(itemName, errorMessage);
                    break;
            }

            // Runs after every failure status, so the container is restored locally whatever the
            // cause.
            syncItemRestorer.RestoreContainer(ContainerSyncItem, NdSyncStorage);
        }
    }
}

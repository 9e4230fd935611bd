/*
 * Deletes a synced document permanently on the server, then updates local sync state to match the
 * result. Initialize stores the document's sync item and storage and derives its paths, and the
 * other methods read those fields, so it must run first. ExecutePushActionOnWeb sends the delete
 * request. After a success, HandleSuccessfulResult removes every synchronized record that shares
 * the document's envelope id and user, deletes the other copies from disk, and refreshes the
 * recent-documents list and the folder overlay. After a failure, HandleNotSuccessfulResult
 * restores the document locally and shows a balloon message chosen by the failure status.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    /// <summary>
    /// The per-item fields below are overwritten by each Initialize call, so an instance handles
    /// one document at a time.
    /// </summary>
    public class DeleteDocumentPermanentlyOnWebPushActionStrategy : WebPushActionStrategy<OperationResult>
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly ISyncItemRestorer syncItemRestorer;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IPathHelper pathHelper;
        private readonly INotificationProvider notificationProvider;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly IOverlayIconManager overlayIconManager;
        private readonly IActionLogger actionLogger;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        private SyncItem documentSyncItem;
        private string fileRelativePath;
        private string fileFullPath;
        private string fileName;
        private INdSyncStorage ndSyncStorage;

        /// <summary>
        /// This value is the last argument of the server DeleteItem call. It is virtual so that a
        /// subclass can send false in its place.
        /// </summary>
        protected virtual bool IsForceDelete => true;

        public DeleteDocumentPermanentlyOnWebPushActionStrategy(INdSyncClient ndSyncClient, 
            ISyncItemRestorer syncItemRestorer, 
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IPathHelper pathHelper,
            INotificationProvider notificationProvider,
            IActionLogger actionLogger,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IOverlayIconManager overlayIconManager,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.ndSyncClient = ndSyncClient;
            this.syncItemRestorer = syncItemRestorer;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.pathHelper = pathHelper;
            this.notificationProvider = notificationProvider;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.overlayIconManager = overlayIconManager;
            this.actionLogger = actionLogger;
            this.synchronizationFactory = synchronizationFactory;
        }

        /// <summary>
        /// Returns the same instance so that the call can be chained. The full path is built once
        /// from the relative path and is used later to find the parent folder.
        /// </summary>
        public DeleteDocumentPermanentlyOnWebPushActionStrategy Initialize(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            this.documentSyncItem = documentSyncItem;
            this.ndSyncStorage = ndSyncStorage;

            fileRelativePath = documentSyncItem.RelativePath;
            fileFullPath = pathHelper.GetFileSystemFullPath(fileRelativePath);
            fileName = documentSyncItem.LocalName;

            return this;
        }

        public override OperationResult ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken)) 
        {
            actionLogger.Log(ActionTextHelper.DeletingDocumentOnServerStartedFormat, fileRelativePath);
            // The server item is identified by its envelope id. The call goes through
            // CallRestSafely, which produces the OperationResult that the handlers receive.
            return ndSyncClient.CallRestSafely(client => client.DeleteItem(documentSyncItem.EnvelopeId, true, IsForceDelete));
        }

        public override void HandleSuccessfulResult(OperationResult deletionSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.DeletingDocumentOnServerSucceededFormat, fileRelativePath);

            // ToList materializes the matches before the records are removed. The same list is
            // needed afterwards to find the files to delete.
            var documentsWithSameEnvelopeIds = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(documentSyncItem.EnvelopeId, documentSyncItem.UserId).ToList();

            // The removal and its SaveChanges run inside a synchronization action on SyncItem with
            // RefreshMode.StoreWins. With this mode, values from the store replace the in-memory
            // values when entities are refreshed.
            var synchronizationActionModel = new SynchronizationActionModel().InitModel(
                ndSyncStorage,
                typeof(SyncItem),
                () =>
                {
                    ndSyncStorage.SyncItems.RemoveRange(documentsWithSameEnvelopeIds);
                    ndSyncStorage.SaveChanges();
                },
                System.Data.Entity.Core.Objects.RefreshMode.StoreWins
                );
            synchronizationFactory.CreateSynchronizationAction(synchronizationActionModel).RunAction();


            // The triggering document is skipped here. Only the other items with the same envelope
            // id have their files deleted from disk.
            foreach (var syncItem in documentsWithSameEnvelopeIds.Where(d => d.Key != documentSyncItem.Key))
            {
                var fullItemPath = pathHelper.GetFileSystemFullPath(syncItem.RelativePath);
                ndSyncFileSystemOperationHelper.DeleteItem(fullItemPath, true, true);
            }

            // These properties are set after the record has been removed from storage. The
            // in-memory item is then passed to the recent-documents adapter.
            documentSyncItem.ModificationSource = ModificationSourceEntity.PushSync;
            documentSyncItem.LastUpdatedDateUtc = System.DateTime.UtcNow;
            recentlySyncedDocumentsAdapter.DeleteDocument(documentSyncItem);
            // The overlay is refreshed on the document's parent folder, not on the document's own
            // path.
            overlayIconManager.UpdateOverlayIcon(System.IO.Path.GetDirectoryName(fileFullPath));
        }

        public override void HandleNotSuccessfulResult(OperationResult notSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.DeletingDocumentOnServerFailedFormat, fileRelativePath);
            // When the parent folder no longer exists locally, nothing is restored and no message
            // is shown. Only the log line is written.
            if (!pathHelper.DirectoryExists(System.IO.Path.GetDirectoryName(fileFullPath)))
            {
                return;
            }

            // Restoration happens before the status switch, so the document is restored whatever
            // the reason for the failure was.
            syncItemRestorer.RestoreDocument(documentSyncItem, ndSyncStorage, false);

            switch (notSuccessfulResult.Status)
            {
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.AccessDenied:
                    {
                        notificationProvider.ShowWarningBalloonMessageForItem(fileName, Resources.DoNotHaveRightMessage, false);
                        break;
                    }
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.CheckedOutByOther:
                    {
                        notificationProvider.ShowInfoBalloonMessageForItem(fileName, Resources.DeleteCheckedOutFailMessage, false);
                        break;
                    }
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.DocumentSigned:
                    {
                        notificationProvider.ShowInfoBalloonMessageForItem(fileName, Resources.DeleteSignedFailMessage, false);
                        break;
                    }
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.DocumentLitigationHeld:
                    {
                        notificationProvider.ShowWarningBalloonMessageForItem(fileName, Resources.DeleteLitigationHoldFailMessage, false);
                        break;
                    }
                case ZentaNor.Rest.Contracts.Enums.OperationStatus.DocumentProtected:
                    {
                        notificationProvider.ShowErrorBalloonMessageForItem(fileName, Resources.DeletionsAreNotPermittedMessage, false);
                        break;
                    }
                default:
                    {
                        // Any status not listed above falls through to a generic error that
                        // includes the document's relative path.
                        notificationProvider.ShowErrorBalloonMessageForItem(fileName, string.Format(Resources.DeleteDocumentOnServerFailedMessageFormat, documentSyncItem.RelativePath), false);
                        break;
                    }
            }
        }
    }
}

/*
 * Handles an update to a document whose file is too large for the server limit. Execute warns the
 * user, asks the server to drop the document from its parent container's sync list, and only when
 * the item then is unsynchronized records the current write time, marks the document unsynced
 * through the recently-synced adapter and refreshes the folder's overlay icon. Services come from
 * the constructor; Initialize sets the per-item document and must be called before Execute.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;
using System.IO;
using System.Linq;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.UpdateDocument
{
    public class UpdatedDocumentExceedsSizeLimitationPushActionStrategy : IPushActionStrategy
    {
        readonly INdSyncClient ndSyncClient;
        readonly INotificationProvider notificationProvider;
        readonly IPathHelper pathHelper;
        readonly IFileInfoHelper fileInfoHelper;
        readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        readonly IOverlayIconManager overlayIconManager;
        SyncItem documentSyncItem;

        public UpdatedDocumentExceedsSizeLimitationPushActionStrategy(INdSyncClient ndSyncClient,
            INotificationProvider notificationProvider, IPathHelper pathHelper,
            IFileInfoHelper fileInfoHelper, IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IOverlayIconManager overlayIconManager)
        {
            this.ndSyncClient = ndSyncClient;
            this.notificationProvider = notificationProvider;
            this.pathHelper = pathHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.overlayIconManager = overlayIconManager;
        }

        public UpdatedDocumentExceedsSizeLimitationPushActionStrategy Initialize(SyncItem documentSyncItem)
        {
            this.documentSyncItem = documentSyncItem;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            notificationProvider.ShowWarningBalloonMessageForItem(documentSyncItem.LocalName, Resources.FileSizeLimitMessageFormat, false);

            RemoveDocumentFromSynchronizationList();

            // IsSynchronized is false here if the removal above confirmed it or the item was
            // already unsynchronized; if the server call failed it stays true and no local unsync
            // happens.
            if (!documentSyncItem.IsSynchronized)
            {
                ProcessDocumentUnsync();
            }
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: false);
        }

        void RemoveDocumentFromSynchronizationList()
        {
            var removeDocumentFromSyncListResponse = ndSyncClient.CallRestSafely(client =>
            {
                return client.RemoveDocumentsFromContainerSyncList(documentSyncItem.ParentContainerEnvelopeId,
                    new[] { documentSyncItem.EnvelopeId });
            });

            // No result from the call leaves the item's state unchanged.
            if (!removeDocumentFromSyncListResponse.HasResult)
            {
                return;
            }

            // A missing id list counts as not removed; the item flips to unsynchronized only if
            // its own envelope id is among the ids the server reports.
            var hasDocumentBeenSyncedSuccessfully = removeDocumentFromSyncListResponse.Result.RemovedDocumentsIds?
                .Contains(documentSyncItem.EnvelopeId) == true;

            if (hasDocumentBeenSyncedSuccessfully)
            {
                documentSyncItem.IsSynchronized = false;
                documentSyncItem.UnsyncReason = UnsyncReasonEntity.ExceedingMaxAllowedSize;
            }
        }

        void ProcessDocumentUnsync()
        {
            var fileFullPath = pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
            // Recorded before the adapter call so the unsynced item carries the file's current
            // write time.
            documentSyncItem.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(fileFullPath);
            recentlySyncedDocumentsAdapter.UnsyncDocument(documentSyncItem);

            // The icon is refreshed for the containing folder, not for the file itself.
            overlayIconManager.UpdateOverlayIcon(Path.GetDirectoryName(fileFullPath));
        }
    }
}

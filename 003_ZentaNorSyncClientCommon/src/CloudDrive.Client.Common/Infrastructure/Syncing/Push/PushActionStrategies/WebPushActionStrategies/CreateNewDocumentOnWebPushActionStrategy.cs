/*
 * Uploads a new local file as a document into a server container, then records the outcome in
 * local sync storage. Initialize stores the file path, the parent container item and the storage.
 * ExecutePushActionOnWeb marks the file with a temporary alternate stream, keeps its timestamps
 * unchanged and creates the document through the REST client. Afterwards one of the two result
 * handlers runs. On success the returned envelope id is written to the file and a synced item is
 * saved; on failure the user is notified and the file is saved as a local not-synced item. Every
 * step reads fields set by an earlier one, so Initialize must come first.
 */
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Exceptions;
using ZentaNor.Rest.Contracts.Helpers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;
using System;
using System.IO;
using System.Threading;
using System.Reactive.Concurrency;
using IOpenedDocumentsManager = ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.IOpenedDocumentsManager;
using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    /// <summary>
    /// The result type carries a status, an optional NdDocumentInformation, the upload method used
    /// and a status message; the handlers below read each of these.
    /// </summary>
    public class CreateNewDocumentOnWebPushActionStrategy 
        : CreateNewItemOnWebPushActionStrategy<DocumentUploadResult<NdDocumentInformation>>
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncClient ndSyncClient;
        private readonly IPushSynchronizer pushSynchronizer;
        private readonly ISynchronizationHelper synchronizationHelper;
        private readonly INotificationProvider notificationProvider;
        
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
        private readonly IOpenedDocumentFactory openedDocumentFactory;
        private readonly IOpenedDocumentsManager openedDocumentsManager;
        private readonly IOverlayIconManager overlayIconManager;
        
        private string fileRelativePath;
        private string fileName;
        private INdSyncStorage ndSyncStorage;
        /// <summary>
        /// Last write time read before the upload starts; HandleSuccessfulResult compares it with
        /// the file's current time.
        /// </summary>
        private DateTime uploadFileModifiedDateUtc;
        /// <summary>
        /// Assigned by whichever result handler runs and exposed as CreatedSyncItem; it is null
        /// until then.
        /// </summary>
        private SyncItem createdDocumentSyncItem;

        /// <summary>
        /// Value of the temporary alternate stream written before the upload; it is used to find
        /// the file again and to remove the stream in either result handler.
        /// </summary>
        protected string TempAlternateStreamValue { get; private set; }
        protected SyncItem ParentContainerSyncItem { get; private set; }
        protected string FileFullPath { get; private set; }
        protected IActionLogger ActionLogger { get; }

        public override SyncItem CreatedSyncItem => createdDocumentSyncItem;

        public CreateNewDocumentOnWebPushActionStrategy(IAlternateDataStreamManager alternateDataStreamManager,
             IFileInfoHelper fileInfoHelper, IPathHelper pathHelper, INdSyncClient ndSyncClient, 
             IPushSynchronizer pushSynchronizer, ISynchronizationHelper synchronizationHelper,
            INotificationProvider notificationProvider, IActionLogger actionLogger, 
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter, IOpenedDocumentFactory openedDocumentFactory,
            IOpenedDocumentsManager openedDocumentsManager, IOverlayIconManager overlayIconManager)
            : base(alternateDataStreamManager, fileInfoHelper)
        {
            this.pathHelper = pathHelper;
            this.ndSyncClient = ndSyncClient;
            this.pushSynchronizer = pushSynchronizer;
            this.synchronizationHelper = synchronizationHelper;
            this.notificationProvider = notificationProvider;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
            this.openedDocumentFactory = openedDocumentFactory;
            this.openedDocumentsManager = openedDocumentsManager;
            this.overlayIconManager = overlayIconManager;
            ActionLogger = actionLogger;
        }
        
        /// <summary>
        /// Must run before ExecutePushActionOnWeb. The relative path is used only in the generic
        /// failure message, and the file name is used for notifications and the stored names.
        /// Returns the same instance so the call can be chained.
        /// </summary>
        public CreateNewDocumentOnWebPushActionStrategy Initialize(string fileFullPath, SyncItem parentContainerSyncItem,
            INdSyncStorage ndSyncStorage)
        {
            FileFullPath = fileFullPath;
            fileRelativePath = pathHelper.GetRootDocPath(fileFullPath);
            fileName = Path.GetFileName(fileFullPath);
            ParentContainerSyncItem = parentContainerSyncItem;
            this.ndSyncStorage = ndSyncStorage;

            return this;
        }

        public override DocumentUploadResult<NdDocumentInformation> ExecutePushActionOnWeb(
            CancellationToken token = default(CancellationToken))
        {
            // Both timestamps are read before the temporary stream is written and set back right
            // after it. The file therefore keeps, and sends to the server, the times it had before
            // this strategy touched it.
            var fileCreatedDateUtc = FileInfoHelper.GetCreationTimeUtc(FileFullPath);
            uploadFileModifiedDateUtc = FileInfoHelper.GetLastWriteTimeUtc(FileFullPath);

            TempAlternateStreamValue = CreateTemporaryAlternateStream(FileFullPath);

            FileInfoHelper.SetCreationTimeUtc(FileFullPath, fileCreatedDateUtc);
            FileInfoHelper.SetLastWriteTimeUtc(FileFullPath, uploadFileModifiedDateUtc);

            // The modified time passed here is the one read before the stream was written, not a
            // fresh read.
            var result = CreateDocumentOnWeb(fileCreatedDateUtc, uploadFileModifiedDateUtc, token);

            // Re-resolves the path from the temporary stream value after the upload, so both
            // result handlers act on the path returned here.
            FileFullPath = GetItemActualFullPath(FileFullPath, TempAlternateStreamValue);

            return result;
        }

        private DocumentUploadResult<NdDocumentInformation> CreateDocumentOnWeb(
            DateTime fileCreatedDateUtc, DateTime fileModifiedDateUtc, CancellationToken token = default(CancellationToken))
        {
            // When the container is already at its synced-documents limit, the server is not
            // called. FailedToCreateItemForSure then routes HandleNotSuccessfulResult to the
            // folder-level limit notification.
            if (synchronizationHelper.DoesContainerSyncedDocumentsCountExceedLimitation(ParentContainerSyncItem, ndSyncStorage))
            {
                return new DocumentUploadResult<NdDocumentInformation>
                {
                    Status = OperationStatus.FailedToCreateItemForSure,
                };
            }

            try
            {
                var ndContainer = ndSyncStorage.NdContainers.Find(ParentContainerSyncItem.UserId, ParentContainerSyncItem.EnvelopeId);
                // cabinetId stays null when no matching container row is stored locally.
                var cabinetId = ndContainer?.GetCabinetId();
                
                ActionLogger.Log(ActionTextHelper.FileUploadStartedFormat, FileFullPath);
                // The REST client reads the file from FileFullPath, so the file must still be at
                // that path when this runs.
                return ndSyncClient.CallRestSafely(client =>
                    client.CreateDocument(ParentContainerSyncItem.EnvelopeId, FileFullPath,
                        fileCreatedDateUtc, fileModifiedDateUtc, true, cabinetId, token));
            }
            catch (IOException)
            {
                // On an IOException a retry entry for this file and user is registered with the
                // opened-documents manager. The exception is then rethrown, so the caller still
                // sees the failure.
                var retryCreateOpenedDocument = openedDocumentFactory.GetRetryCreateOpenedDocument(FileFullPath, ParentContainerSyncItem.UserId);
                openedDocumentsManager.AddOpenedDocument(retryCreateOpenedDocument);
                throw;
            }
        }

        public override void HandleSuccessfulResult(DocumentUploadResult<NdDocumentInformation> documentCreationSuccessfulResult, 
            CancellationToken token = default(CancellationToken))
        {
            ActionLogger.Log(ActionTextHelper.FileUploadSucceededFormat, FileFullPath);
            ActionLogger.Log(ActionTextHelper.UploadingDocumentOnServerSucceededFormat, documentCreationSuccessfulResult.HasResult ? documentCreationSuccessfulResult.Result : null, FileFullPath);

            var ndDocumentInformation = documentCreationSuccessfulResult.Result;

            // The time is read again after the upload. If it differs from
            // uploadFileModifiedDateUtc, the file changed during the upload, and the record keeps
            // the time of the version that was actually sent.
            var fileModifiedDateUtc = FileInfoHelper.GetLastWriteTimeUtc(FileFullPath);

            // Writes the server envelope id onto the local file so the file can be matched to its
            // document later.
            StoreItemIdOnFileSystem(FileFullPath, ndDocumentInformation.DocInfo.Envelope);

            createdDocumentSyncItem = StoreCreatedDocumentInformation(ndDocumentInformation);
            createdDocumentSyncItem.LocalName = createdDocumentSyncItem.NdName = fileName;
            if (!uploadFileModifiedDateUtc.Equals(fileModifiedDateUtc))
                createdDocumentSyncItem.LastModifiedDateUtc = uploadFileModifiedDateUtc;
            createdDocumentSyncItem.ModificationSource = ModificationSourceEntity.PushSync;
            createdDocumentSyncItem.LastUpdatedDateUtc = DateTime.UtcNow;
            // A checksum is kept only for multipart uploads; other upload methods store an empty
            // string, and a missing DocInfo gives null.
            createdDocumentSyncItem.MultipartUploadChecksum = documentCreationSuccessfulResult.UploadMethod == DocumentUploadMethod.MultipartUpload
                ? ndDocumentInformation?.DocInfo?.Checksum 
                : string.Empty;

            // Changes are saved before the item goes to the recently-synced list and before the
            // temporary stream is removed.
            ndSyncStorage.SaveChanges();

            recentlySyncedDocumentsAdapter.SyncDocument(createdDocumentSyncItem);
            DeleteTemporaryAlternateStream(FileFullPath, TempAlternateStreamValue);

            // Only the overlay icon of the containing folder is refreshed.
            overlayIconManager.UpdateOverlayIcon(Path.GetDirectoryName(FileFullPath));
        }

        /// <summary>
        /// Virtual so a subclass can change how the synced record is created; the base saves the
        /// record under the parent container.
        /// </summary>
        protected virtual SyncItem StoreCreatedDocumentInformation(NdDocumentInformation ndDocumentInformation)
        {
            return SaveSyncrhonizedItem(ndDocumentInformation, FileFullPath, ParentContainerSyncItem, ndSyncStorage, false);
        }

        public override void HandleNotSuccessfulResult(
            DocumentUploadResult<NdDocumentInformation> notSuccessfulResult, 
            CancellationToken token = default(CancellationToken))
        {
            ActionLogger.Log(ActionTextHelper.FileUploadFailedFormat, FileFullPath);

            // Success returns early and skips the not-synced record. Every other status shows its
            // notification and then continues to the code below the switch.
            switch (notSuccessfulResult.Status)
            {
                case OperationStatus.Success: 
                    return;
                case OperationStatus.FailedToHaveRight:
                    notificationProvider.ShowWarningBalloonMessageForItem(fileName, Resources.DoNotHaveRightAndNotSyncMessage);
                    break;
                case OperationStatus.FailedToCreateItemForSure:
                    // The limit message appears only when Add reports the folder's full path as
                    // newly added to the push synchronizer's set. Further uploads into the same
                    // folder therefore show no new message.
                    if (pushSynchronizer.PathsToNotifiedFolders.Add(pathHelper.GetFileSystemFullPath(ParentContainerSyncItem.RelativePath)))
                    {
                        notificationProvider.ShowWarningBalloonMessageForItem(ParentContainerSyncItem.LocalName,
                            string.Format(Resources.SyncedDocumentsLimitationMessageFormat, 5000));
                    }
                    break;
                case OperationStatus.FailedToUploadFileContentInMultipart:
                    notificationProvider.ShowErrorBalloonMessageForItem(fileName, notSuccessfulResult.StatusMessage);
                    break;
                default:
                    notificationProvider.ShowErrorBalloonMessageForItem(fileName, 
                        string.Format(Resources.CreateDocumentOnServerFailedMessageFormat, fileRelativePath));
                    break;
            }
            
            // Every failure handled here saves the file as a local item that is not synced and
            // stores that item's EnvelopeId on the file. The temporary stream is deleted
            // afterwards.
            createdDocumentSyncItem = SaveLocalNotSyncedItem(
                FileFullPath, ParentContainerSyncItem, ndSyncStorage, false);

            StoreItemIdOnFileSystem(FileFullPath, createdDocumentSyncItem.EnvelopeId);
            DeleteTemporaryAlternateStream(FileFullPath, TempAlternateStreamValue);
        }
    }
}

/*
 * Moves a synced document's local file aside under a new name in its folder and gives the moved
 * file its own identity, or uploads the file as a new server version. The three save-as methods
 * share one sequence: build a suffixed name, make the path unique, switch to an iterator-based
 * path if the name is too long, and rename. On success they clear the original's opened-document
 * entry and delete the EnvId stream on the moved file. Unsaved and unofficial copies become new
 * not-synchronized SyncItems, while a plain copy is queued as a Create push action.
 * CreateDocumentUnofficialVersion falls back to a plain copy on conflict.
 */
using ZentaNor.Rest.Contracts.Enums;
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
using System.IO;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public class UpdateConflictSolver : IUpdateConflictSolver
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IAlternateDataStreamManager alternateDataStreamManager;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IPushSynchronizer pushSynchronizer;
        private readonly INotificationProvider notificationProvider;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly INdSyncClient ndSyncClient;
        private readonly IOpenedDocumentFactory openedDocumentFactory;
        private readonly IOpenedDocumentsManager openedDocumentsManager;

        public UpdateConflictSolver(
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IAlternateDataStreamManager alternateDataStreamManager,
            INdSyncStorageProvider ndSyncStorageProvider,
            IPushSynchronizer pushSynchronizer,
            INotificationProvider notificationProvider,
            IFileInfoHelper fileInfoHelper,
            INdSyncClient ndSyncClient,
            IOpenedDocumentFactory openedDocumentFactory,
            IOpenedDocumentsManager openedDocumentsManager)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.alternateDataStreamManager = alternateDataStreamManager;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.pushSynchronizer = pushSynchronizer;
            this.notificationProvider = notificationProvider;
            this.fileInfoHelper = fileInfoHelper;
            this.ndSyncClient = ndSyncClient;
            this.openedDocumentFactory = openedDocumentFactory;
            this.openedDocumentsManager = openedDocumentsManager;
        }

        /// <summary>
        /// The original item is marked unsynced with reason DocumentLocked only after a successful
        /// rename; on a too-long path it gets UnableToCreateDocumentCopyDueToPathLimit instead.
        /// This method does not save its changes to updatedDocumentSyncItem.
        /// </summary>
        public void SaveAsUnsavedDocument(SyncItem updatedDocumentSyncItem)
        {
            string nonSynchronizedDocumentFullPath = pathHelper.GetFileSystemFullPath(updatedDocumentSyncItem.RelativePath);
            string unsavedDocumentFullPath = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(
                Path.GetDirectoryName(nonSynchronizedDocumentFullPath),
                GetUnsavedDocumentFileName(updatedDocumentSyncItem));

            // Only the new file name is checked; if it is too long, GetFullPathWithIterator
            // supplies a replacement full path for the item.
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(Path.GetFileName(unsavedDocumentFullPath), true))
            {
                unsavedDocumentFullPath = pathHelper.GetFullPathWithIterator(unsavedDocumentFullPath, updatedDocumentSyncItem);
            }

            try
            {
                ndSyncFileSystemOperationHelper.RenameItem(nonSynchronizedDocumentFullPath, unsavedDocumentFullPath, true,
                    true);
            }
            catch (PathTooLongException)
            {
                // A too-long path still fails the call: the user is warned, the item is marked
                // with the path-limit reason, and the exception is rethrown.
                notificationProvider.ShowWarningBalloonMessageForItem(
                    updatedDocumentSyncItem.LocalName,
                    Properties.Resources.SavingNewDocumentUnableDueTooLongPath,
                    false);

                updatedDocumentSyncItem.IsSynchronized = false;
                updatedDocumentSyncItem.UnsyncReason = UnsyncReasonEntity.UnableToCreateDocumentCopyDueToPathLimit;

                throw;
            }
            catch (IOException)
            {
                // PathTooLongException derives from IOException, so that catch must stay first.
                // Any other IO failure on rename registers an opened-document entry for this
                // save-as operation and rethrows, leaving the item's fields unchanged.
                var saveAsUnsavedDocumentOpenedDocument =
                    openedDocumentFactory.GetSaveAsUnsavedDocumentOpenedDocument(updatedDocumentSyncItem);
                openedDocumentsManager.AddOpenedDocument(saveAsUnsavedDocumentOpenedDocument);
                throw;
            }

            updatedDocumentSyncItem.IsSynchronized = false;
            updatedDocumentSyncItem.UnsyncReason = UnsyncReasonEntity.DocumentLocked;
            // On success the opened-document entry for the original envelope id is cleared. The
            // EnvId stream is deleted from the renamed file before PersistDocumentUnsavedSyncItem
            // writes a new one with the new item's envelope id.
            openedDocumentsManager.RemoveOpenedDocumentWithEnvelopeId(updatedDocumentSyncItem.EnvelopeId);
            alternateDataStreamManager.DeleteAltStream(unsavedDocumentFullPath, "EnvId");
            PersistDocumentUnsavedSyncItem(
                unsavedDocumentFullPath,
                updatedDocumentSyncItem.ParentContainerEnvelopeId,
                updatedDocumentSyncItem.UserId);
            notificationProvider.ShowErrorBalloonMessageForItem(
                updatedDocumentSyncItem.LocalName,
                Properties.Resources.UnsavedCopyOfSyncedDocumentSavedMessage,
                false);
        }

        /// <summary>
        /// Unlike SaveAsUnsavedDocument, this method leaves the original SyncItem untouched on
        /// success and writes nothing to storage; the copy is handed to the push synchronizer as a
        /// Create action instead.
        /// </summary>
        public void SaveAsDocumentCopy(SyncItem updatedDocumentSyncItem)
        {
            var nonSynchronizedDocumentFullPath = pathHelper.GetFileSystemFullPath(updatedDocumentSyncItem.RelativePath);
            var updatedDocumentCopyFullPath = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(
                Path.GetDirectoryName(nonSynchronizedDocumentFullPath),
                GetDocumentCopyFileName(updatedDocumentSyncItem));
            
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(Path.GetFileName(updatedDocumentCopyFullPath), true))
            {
                updatedDocumentCopyFullPath = pathHelper.GetFullPathWithIterator(updatedDocumentCopyFullPath, updatedDocumentSyncItem);
            }

            try
            {
                ndSyncFileSystemOperationHelper.RenameItem(nonSynchronizedDocumentFullPath, updatedDocumentCopyFullPath,
                    true, true);
            }
            catch (PathTooLongException)
            {
                notificationProvider.ShowWarningBalloonMessageForItem(
                    updatedDocumentSyncItem.LocalName,
                    Properties.Resources.SavingNewDocumentUnableDueTooLongPath,
                    false);

                updatedDocumentSyncItem.IsSynchronized = false;
                updatedDocumentSyncItem.UnsyncReason = UnsyncReasonEntity.UnableToCreateDocumentCopyDueToPathLimit;

                throw;
            }
            catch (IOException)
            {
                var saveAsDocumentCopyOpenedDocument =
                    openedDocumentFactory.GetSaveAsDocumentCopyOpenedDocument(updatedDocumentSyncItem);
                openedDocumentsManager.AddOpenedDocument(saveAsDocumentCopyOpenedDocument);
                throw;
            }

            openedDocumentsManager.RemoveOpenedDocumentWithEnvelopeId(updatedDocumentSyncItem.EnvelopeId);
            alternateDataStreamManager.DeleteAltStream(updatedDocumentCopyFullPath, "EnvId");

            // The Create action carries the copy's path as returned by GetRootDocPath, along with
            // the original item's user id.
            var pushActionInfo = new PushActionInfo(PushActionType.Create,
                pathHelper.GetRootDocPath(updatedDocumentCopyFullPath), updatedDocumentSyncItem.UserId);
            pushSynchronizer.Enqueue(pushActionInfo);
        }

        /// <summary>
        /// Returns true only when the server accepted the new version. On failure it returns false
        /// after either saving a plain copy (on Conflict or LockConflict) or showing an error
        /// balloon, and SaveAsDocumentCopy can throw from inside that path.
        /// </summary>
        public bool CreateDocumentUnofficialVersion(SyncItem updatedDocumentSyncItem, CancellationToken token = default)
        {
            var updatedDocumentFullPath =
                pathHelper.GetFileSystemFullPath(updatedDocumentSyncItem.RelativePath);
            // The last write time is captured before the upload call and written to
            // LastModifiedDateUtc only on success.
            var updatedDocumentLastWriteTimeUtc = fileInfoHelper.GetLastWriteTimeUtc(updatedDocumentFullPath);

            string cabinetId = null;

            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // The cabinet id comes from the item's parent container row, looked up by UserId
                // and ParentContainerEnvelopeId; a missing row leaves it null.
                cabinetId = ndSyncStorage.NdContainers.Find(updatedDocumentSyncItem.UserId,
                        updatedDocumentSyncItem.ParentContainerEnvelopeId)
                    ?.GetCabinetId();
            }

            // Without a cabinet id no request is made; a Forbidden result is built locally so it
            // takes the generic failure branch with the error balloon.
            var operationResult = !string.IsNullOrEmpty(cabinetId)
                ? ndSyncClient.CallRestSafely(client => client.CreateNewVersionOfDocument(updatedDocumentSyncItem.EnvelopeId,
                    updatedDocumentFullPath, false, cabinetId, token))
                : new OperationResult<NdDocumentStat>
                {
                    Status = OperationStatus.Forbidden
                };

            if (!operationResult.IsSuccessful)
            {
                if (operationResult.Status == OperationStatus.Conflict ||
                    operationResult.Status == OperationStatus.LockConflict)
                {
                    SaveAsDocumentCopy(updatedDocumentSyncItem);
                }
                else
                {
                    notificationProvider.ShowErrorBalloonMessageForItem(
                        updatedDocumentSyncItem.LocalName,
                        Properties.Resources.NewUnofficialVersionCreationFailedMessage,
                        false);
                }

                return false;
            }

            updatedDocumentSyncItem.LastModifiedDateUtc = updatedDocumentLastWriteTimeUtc;

            // A successful result without a payload still returns true but leaves the unofficial
            // version fields as they were.
            if (operationResult.HasResult)
            {
                updatedDocumentSyncItem.UnofficialVersionNumber = operationResult.Result.NewVersion;
                updatedDocumentSyncItem.UnofficialVersionLastModifiedServerDateUtc = operationResult.Result.ModifiedDate;
            }

            return true;
        }

        /// <summary>
        /// On success a new not-synchronized item with reason DocumentUnofficialVersionCopy is
        /// stored for the moved file; the original SyncItem's fields are not changed here.
        /// </summary>
        public void SaveAsDocumentUnofficialVersionCopy(SyncItem updatedDocumentSyncItem)
        {
            var nonSynchronizedDocumentFullPath = pathHelper.GetFileSystemFullPath(updatedDocumentSyncItem.RelativePath);

            var updatedDocumentCopyFileName = GetUnofficialVersionDocumentFileName(updatedDocumentSyncItem);
            var updatedDocumentCopyFullPath = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(
                Path.GetDirectoryName(nonSynchronizedDocumentFullPath),
                updatedDocumentCopyFileName);
            
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(Path.GetFileName(updatedDocumentCopyFullPath), true))
            {
                updatedDocumentCopyFullPath = pathHelper.GetFullPathWithIterator(updatedDocumentCopyFullPath, updatedDocumentSyncItem);
            }

            try
            {
                ndSyncFileSystemOperationHelper.RenameItem(nonSynchronizedDocumentFullPath, updatedDocumentCopyFullPath,
                    true, true);
            }
            catch (PathTooLongException)
            {
                // Unlike the other two save-as methods, a too-long path here leaves the item's
                // sync fields alone; an info balloon is shown and a restore-synced-content opened
                // document is registered before rethrowing.
                notificationProvider.ShowInfoBalloonMessageForItem(
                    updatedDocumentSyncItem.LocalName,
                    Properties.Resources.UnofficialVersionCopyOfSyncedDocumentCannotBeSavedDueToPathLimitMessage,
                    false);

                var restoreSyncedContentOpenedDocument =
                    openedDocumentFactory.GetRestoreSyncedContentOpenedDocument(updatedDocumentSyncItem);

                openedDocumentsManager.AddOpenedDocument(restoreSyncedContentOpenedDocument);

                throw;
            }
            catch (IOException)
            {
                var saveAsDocumentUnofficialVersionCopyOpenedDocument =
                    openedDocumentFactory.GetSaveAsDocumentUnofficialVersionCopyOpenedDocument(updatedDocumentSyncItem);
                openedDocumentsManager.AddOpenedDocument(saveAsDocumentUnofficialVersionCopyOpenedDocument);
                throw;
            }

            // Success cleanup matches SaveAsDocumentCopy, after which the moved file is recorded
            // through PersistDocumentUnofficialVersionSyncItem.
            openedDocumentsManager.RemoveOpenedDocumentWithEnvelopeId(updatedDocumentSyncItem.EnvelopeId);
            alternateDataStreamManager.DeleteAltStream(updatedDocumentCopyFullPath, "EnvId");
            PersistDocumentUnofficialVersionSyncItem(
                updatedDocumentCopyFullPath,
                updatedDocumentSyncItem.ParentContainerEnvelopeId,
                updatedDocumentSyncItem.UserId);
            notificationProvider.ShowInfoBalloonMessageForItem(updatedDocumentSyncItem.LocalName,
                Properties.Resources.UnofficialVersionCopyOfSyncedDocumentSavedMessage, false);
        }

        /// <summary>
        /// Example: Report.docx becomes Report [Unsynced].docx. When ItemHasTooLongName is set, the
        /// truncated form of NdName replaces LocalName before the suffix is inserted ahead of the
        /// extension.
        /// </summary>
        private string GetUnsavedDocumentFileName(SyncItem documentSyncItem)
        {
            var documentName = documentSyncItem.LocalName;

            if (documentSyncItem.ItemHasTooLongName)
            {
                documentName = pathHelper.GetTruncatedNameForUnsavedDocument(documentSyncItem.NdName);
            }

            return $"{Path.GetFileNameWithoutExtension(documentName)} [Unsynced]{Path.GetExtension(documentName)}";
        }

        /// <summary>
        /// Example: Report.docx becomes Report - Copy.docx; a too-long name uses the truncated
        /// NdName in the same way.
        /// </summary>
        private string GetDocumentCopyFileName(SyncItem documentSyncItem)
        {
            var documentName = documentSyncItem.LocalName;

            if (documentSyncItem.ItemHasTooLongName)
            {
                documentName = pathHelper.GetTruncatedNameForDocumentCopy(documentSyncItem.NdName);
            }

            return $"{Path.GetFileNameWithoutExtension(documentName)} - Copy{Path.GetExtension(documentName)}";
        }

        /// <summary>
        /// This reads UnofficialVersionNumber.Value, so the number must be set before the call.
        /// Example: version 3 turns Report.docx into Report [Unofficial v3].docx.
        /// </summary>
        private string GetUnofficialVersionDocumentFileName(SyncItem unofficialVersionDocumentSyncItem)
        {
            var unsavedDocumentName = unofficialVersionDocumentSyncItem.LocalName;

            if (unofficialVersionDocumentSyncItem.ItemHasTooLongName)
            {
                unsavedDocumentName =
                    pathHelper.GetTruncatedNameForUnofficialVersion(unofficialVersionDocumentSyncItem.NdName);
            }

            return
                $"{Path.GetFileNameWithoutExtension(unsavedDocumentName)} [Unofficial v{unofficialVersionDocumentSyncItem.UnofficialVersionNumber.Value}]{Path.GetExtension(unsavedDocumentName)}";
        }

        /// <summary>
        /// The storage row is created first so the returned item's EnvelopeId can be written to the
        /// file's EnvId stream. The row and its later changes are saved in one SaveChanges before
        /// the storage is disposed.
        /// </summary>
        private void PersistDocumentUnofficialVersionSyncItem(string unofficialVersionLocalDocumentFullPath,
            string parentContainerEnvelopeId, string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var savedSyncItem = ndSyncStorage.SyncItems.SaveNotSynchronizedItem(
                    pathHelper.GetRootDocPath(unofficialVersionLocalDocumentFullPath),
                    parentContainerEnvelopeId, fileInfoHelper.GetCreationTimeUtc(unofficialVersionLocalDocumentFullPath),
                    fileInfoHelper.GetLastWriteTimeUtc(unofficialVersionLocalDocumentFullPath), userId, false);
                savedSyncItem.UnsyncReason = UnsyncReasonEntity.DocumentUnofficialVersionCopy;
                alternateDataStreamManager.CreateAltStream(unofficialVersionLocalDocumentFullPath,
                    "EnvId", savedSyncItem.EnvelopeId);
                // The last write time is read again after the stream is created, rather than
                // reusing the value passed to SaveNotSynchronizedItem.
                savedSyncItem.LastModifiedDateUtc =
                    fileInfoHelper.GetLastWriteTimeUtc(unofficialVersionLocalDocumentFullPath);

                ndSyncStorage.SaveChanges();
            }
        }

        private void PersistDocumentUnsavedSyncItem(string unsavedLocalDocumentFullPath,
            string parentContainerEnvelopeId, string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var savedSyncItem = ndSyncStorage.SyncItems.SaveNotSynchronizedItem(
                    pathHelper.GetRootDocPath(unsavedLocalDocumentFullPath),
                    parentContainerEnvelopeId, fileInfoHelper.GetCreationTimeUtc(unsavedLocalDocumentFullPath),
                    fileInfoHelper.GetLastWriteTimeUtc(unsavedLocalDocumentFullPath), userId, false);
                // Follows the same sequence as the unofficial-version helper, but with reason
                // DocumentLocked and the copy starting at unofficial version 1. Its
                // UnofficialVersionLastModifiedServerDateUtc is taken from the local file's last
                // write time, not from a server response.
                savedSyncItem.UnsyncReason = UnsyncReasonEntity.DocumentLocked;
                alternateDataStreamManager.CreateAltStream(unsavedLocalDocumentFullPath,
                    "EnvId", savedSyncItem.EnvelopeId);
                savedSyncItem.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(unsavedLocalDocumentFullPath);
                savedSyncItem.UnofficialVersionNumber = 1;
                savedSyncItem.UnofficialVersionLastModifiedServerDateUtc =
                    fileInfoHelper.GetLastWriteTimeUtc(unsavedLocalDocumentFullPath);

                ndSyncStorage.SaveChanges();
            }
        }
    }
}

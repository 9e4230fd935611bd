/*
 * Contract for recording and reading the status of documents and their versions, keyed by document
 * id, version number and usually user id. The Process…State methods record stages such as waiting
 * for connection, uploading with a percentage, uploaded, downloading, opened and closed, while the
 * Get methods read statuses back. Failed-upload state, backup data, labels and multipart cleanup
 * keys are stored against the same keys.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDocumentStatusesAdapter
    {
        DocumentVersionStatusInfo GetProcessedVersionStatus(string envelopeId, int versionNumber);

        DocumentStatusInfo GetProcessedDocumentsStatusById(string envelopeId);

        IEnumerable<DocumentStatusInfo> GetProcessedDocumentsStatuses();

        IEnumerable<DocumentVersionStatusInfo> GetProcessedVersionsStatuses();

        IEnumerable<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count);

        void SetVersionLabel(string documentId, int versionNumber, string versionLabel);

        void PersistDocumentVersionData(long updateUtcTicks, StorageItemInfo info, string userId);

        /// <summary>
        /// userId defaults to null here, unlike SetFailedUploadState, where it is required.
        /// </summary>
        void DropFailedUploadState(string id, int version, string userId = null);
        void SetFailedUploadState(string id, int version, string userId, long ticks, UploadFailureReason failureReason);
        void SaveBackupData(string id, int version, string userId, long backupTicks, string backupDescription, bool updateAccessedTicks);

        /// <summary>
        /// uploadingStatus defaults to SaveStatus.Uploading when it is omitted.
        /// </summary>
        void ProcessUploadingVersionState(string id, int version, string userId, int progressPercentage, SaveStatus uploadingStatus = SaveStatus.Uploading);

        /// <summary>
        /// Takes a version label but no user id, unlike every other Process method.
        /// </summary>
        void ProcessWaitingForConnectionState(string id, int version, string versionLabel);

        /// <summary>
        /// shouldSaveUploadResultToDatabase defaults to false, and uploadUTCTicks is nullable and
        /// defaults to null.
        /// </summary>
        void ProcessUploadedVersionState(string id, int version, string userId, bool shouldSaveUploadResultToDatabase = false, long? uploadUTCTicks = null);

        void ProcessDownloadingVersionState(string id, int version, string userId, bool isDownloading);

        void ProcessOpenedVersionState(string id, int version, string versionLabel, string userId, long updatedUTCTicks, bool isReadOnly);

        void ProcessClosedVersionState(string id, int version, string versionLabel, string userId);

        DocumentVersionStatusInfo GetVersionStatus(string documentId, int version);

        void DeleteDocumentVersion(string id, int version, string userId);

        void DeleteDocument(string id, string userId);

        void RenameDocument(StorageItemInfo info);

        void SaveMultipartUploadCleanupKey(string id, int versionNumber, string userId, string cleanupKey);
    }
}

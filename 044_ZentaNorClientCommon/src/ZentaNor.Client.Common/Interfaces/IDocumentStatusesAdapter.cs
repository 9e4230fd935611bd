/*
 * Status store contract for document versions, addressed by document or envelope id, version
 * number and mostly a user id. It records opening, closing, downloading, uploading, failed
 * uploads, backups and removals. Reads return DocumentStatusInfo for whole documents and
 * DocumentVersionStatusInfo for single versions.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IDocumentStatusesAdapter
    {
        /// <summary>
        /// Looks up one version by envelope id and version number, with no user id.
        /// </summary>
        DocumentVersionStatusInfo GetProcessedVersionStatus(string envelopeId, int versionNumber);

        /// <summary>
        /// Retrieved specified document processed statuses
        /// </summary>
        DocumentStatusInfo GetProcessedDocumentsStatusById(string envelopeId);

        /// <summary>
        /// Retrieved processed document statuses
        /// </summary>
        IEnumerable<DocumentStatusInfo> GetProcessedDocumentsStatuses();

        /// <summary>
        /// Retrieved processed versions statuses
        /// </summary>
        IEnumerable<DocumentVersionStatusInfo> GetProcessedVersionsStatuses();

        /// <summary>
        /// Takes the update time as UTC ticks together with the storage item and user.
        /// </summary>
        void PersistDocumentVersionData(long updateUtcTicks, StorageItemInfo info, string userId);

        /// <summary>
        /// userId defaults to null, so callers may drop the failed state without naming a user.
        /// </summary>
        void DropFailedUploadState(string id, int version, string userId = null);

        /// <summary>
        /// Marks a version's upload as failed and records when, as ticks supplied by the caller.
        /// </summary>
        void SetFailedUploadState(string id, int version, string userId, long ticks);

        /// <summary>
        /// Records a backup's time in ticks along with a text description for that version.
        /// </summary>
        void SaveBackupData(string id, int version, string userId, long backupTicks, string backupDescription);

        /// <summary>
        /// progressPercentage reports upload progress, and uploadingStatus defaults to
        /// SaveStatus.Uploading when not given.
        /// </summary>
        void ProcessUploadingVersionState(string id, int version, string userId, int progressPercentage, SaveStatus uploadingStatus = SaveStatus.Uploading);

        /// <summary>
        /// Saving the upload result to the database is off by default, and uploadUTCTicks is
        /// optional.
        /// </summary>
        void ProcessUploadedVersionState(string id, int version, string userId, bool shouldSaveUploadResultToDatabase = false, long? uploadUTCTicks = null);

        void ProcessDownloadingVersionState(string id, int version, string userId, bool isDownloading);

        /// <summary>
        /// Records the open event with its UTC update ticks and whether the version was opened
        /// read-only.
        /// </summary>
        void ProcessOpenedVersionState(string id, int version, string userId, long updatedUTCTicks, bool isReadOnly);

        void ProcessClosedVersionState(string id, int version, string userId);

        /// <summary>
        /// Reads a version by document id and version number only, with no user id.
        /// </summary>
        DocumentVersionStatusInfo GetVersionStatus(string documentId, int version);

        /// <summary>
        /// Removes specified document version from database
        /// </summary>
        void DeleteDocumentVersion(string id, int version, string userId);

        /// <summary>
        /// Removes specified document from database
        /// </summary>
        void DeleteDocument(string id, string userId);

        /// <summary>
        /// Updates document name in database
        /// </summary>
        void RenameDocument(StorageItemInfo info);
    }
}

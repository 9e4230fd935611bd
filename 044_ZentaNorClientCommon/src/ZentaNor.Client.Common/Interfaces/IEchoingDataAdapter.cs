/*
 * Persistence contract for echoed local document copies and their data. Echo records are addressed
 * by user id plus file name, by local file path, or by document id and version. Alongside them sit
 * server-side document records of Nd types, per-id locks, a per-document task queue for
 * extensibility clients, attachments keyed by their path, unofficial version info and checkout
 * records. Several reads come both in a full form and in a WithoutNestedProperties form, and the
 * filtering reads take a params array of echoing states.
 */
using System;
using System.Collections.Generic;

using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IEchoingDataAdapter
    {
        /// <summary>
        /// Returns the updated echo record, so callers can keep working with it without a separate
        /// Read.
        /// </summary>
        DocumentEchoInfo UpdateState(string userId, string fileName, EchoingFileState state);

        void UpdateAccessed(string userId, string fileName, DateTime accessed);

        /// <summary>
        /// Sets a new state together with the last-modified time and the file write ticks in one
        /// call.
        /// </summary>
        void UpdateLastModified(string userId, string fileName, EchoingFileState state, DateTime lastModified, long writeTicks);

        void UpdateWriteTimeTicks(string userId, string fileName, long writeTicks);

        /// <summary>
        /// Records both the backup file's write ticks and its path on the same echo record.
        /// </summary>
        void UpdateBackupWriteTicks(string userId, string fileName, long backupWriteTicks, string backupPath);

        /// <summary>
        /// Stores the stamp location that conflicted for this user's file.
        /// </summary>
        void SaveConflictedStampLocation(string userId, string fileName, StampLocation conflictedStampLocation);

        /// <summary>
        /// Takes document info and state with optional write ticks, and returns the resulting echo
        /// record.
        /// </summary>
        DocumentEchoInfo Save(string userId, string fileName, DocumentInfo info, EchoingFileState state, long? writeTicks = null);

        void Delete(string userId, string fileName);

        DocumentEchoInfo Read(string userId, string fileName);

        /// <summary>
        /// Looks a record up by local path alone, with no user id, unlike Read.
        /// </summary>
        DocumentEchoInfo ReadByLocalFileName(string filePath);

        DocumentEchoInfo ReadByLocalFileNameWithoutNestedProperties(string filePath);

        IEnumerable<DocumentEchoInfo> ReadById(string userId, string id);

        IEnumerable<DocumentEchoInfo> ReadByIdAndVersion(string userId, string id, int version);

        /// <summary>
        /// Because states is a params array, callers may list any number of echoing states to
        /// filter by.
        /// </summary>
        IEnumerable<DocumentEchoInfo> ReadAll(string userId, params EchoingFileState[] states);

        IEnumerable<DocumentEchoInfo> ReadAllWithoutNestedProperties(string userId, params EchoingFileState[] states);

        /// <summary>
        /// Takes two separate cut-off dates, one for records not echoed and one for echoed records.
        /// </summary>
        IEnumerable<DocumentEchoInfo> ReadExpiredFilesWithoutNestedProperties(string userId, DateTime notEchoDocumentsExpiredDate, DateTime echoDocumentsExpiredDate, params EchoingFileState[] states);

        /// <summary>
        /// Returns the earliest accessed time among this user's records in the given states.
        /// </summary>
        DateTime GetMinAccessed(string userId, params EchoingFileState[] states);

        /// <summary>
        /// Replaces the profile attributes of the server-side record for this id and returns that
        /// record.
        /// </summary>
        NdDocumentEchoInfo UpdateProfileAttributes(string id, List<ProfileAttribute> attributes);

        NdDocumentEchoInfo GetNdDocument(string id);

        void SaveNdDocument(DocumentInfo info);

        /// <summary>
        /// Updates the creator of one version of a document, addressed by id and version.
        /// </summary>
        void UpdateCreatedBy(string id, int version, string createdBy);

        void UpdateIsOfficialVersion(string id, int version, bool isOfficialVersion);

        /// <summary>
        /// Checks by full file name whether an echo record exists.
        /// </summary>
        bool IsFileExistsInDatabase(string fullFileName);

        bool IsBackupFileExistsInDatabase(string backupFileName);

        bool IsNdDocumentAttachmentFileExistsInDatabase(string fileName);

        /// <summary>
        /// Returns whether the lock was taken, while Lock returns nothing. IsLocked and Unlock act
        /// on the same id.
        /// </summary>
        bool TryLock(string id);

        void Lock(string id);

        bool IsLocked(string id);

        void Unlock(string id);

        /// <summary>
        /// Lets callers classify an exception as a database access failure.
        /// </summary>
        bool IsDataBaseAccessException(Exception ex);

        /// <summary>
        /// Queue items are read by document and user id but deleted by document and client id.
        /// </summary>
        void AddTaskQueueItem(string docId, string userId, string clientId, string clientSecret);

        TaskQueueInfo GetTaskQueue(string docId, string userId);

        void DeleteTaskQueueItem(string docId, string clientId);

        /// <summary>
        /// Stores a title for an extensibility client, keyed by its client id.
        /// </summary>
        void SaveExtensibilityTitle(string clientId, string title);

        /// <summary>
        /// Returns the registered attachment record; the later attachment updates address it by its
        /// file path.
        /// </summary>
        DocumentAttachmentEchoInfo RegisterDocumentAttachment(string userId, string documentId, string filePath, string attachmentName, string attachmentExtension, string attachmentDescription, string type, EchoingFileState attachmentState, bool isEcho);

        void DeleteDocumentAttachment(string documentAttachmentPath);

        void UpdateAttachmentSaveState(string documentAttachmentPath, SaveStatus saveStatus);

        void UpdateAttachmentBackupData(string documentAttachmentPath, string backupFilePath);

        void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState);

        void UpdateAttachmentCreateTime(string documentAttachmentPath, long attachmentCreateTime);

        DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath);

        /// <summary>
        /// Finds an attachment by user, document and the attachment's name, extension, description
        /// and type instead of by path.
        /// </summary>
        DocumentAttachmentEchoInfo ReadDocumentAttachment(string userId, string documentId, string attachmentName, string attachmentExtension, string attachmentDescription, string type);

        /// <summary>
        /// Uses separate expiry cut-offs for non-echoed and echoed attachments, as with documents.
        /// </summary>
        IEnumerable<DocumentAttachmentEchoInfo> ReadExpiredDocumentAttachments(string userId, DateTime notEchoAttachmentsExpiredDate, DateTime echoAttachmentsExpiredDate);

        IEnumerable<DocumentAttachmentEchoInfo> ReadAllAttachments(string userId, params EchoingFileState[] states);

        DateTime GetMinDocumentAttachmentCreationDate(string userId);

        /// <summary>
        /// Stores unofficial version info for a file path under the given user.
        /// </summary>
        void SaveUnofficialVersionInfo(string userId, string filePath, StorageItemInfo info);

        IEnumerable<CheckedOutDocInfo> ReadAllCheckoutRecords(string userId);

        NdDocumentEchoInfo UpdateNdDocument(string documentId, DocumentInfo info);

        /// <summary>
        /// Returns the updated echo record after switching its echo flag.
        /// </summary>
        DocumentEchoInfo UpdateIsEchoState(string userId, string filePath, bool isEcho);

        void UpdateAttachmentIsEchoState(string documentAttachmentPath, bool isEcho);
    }
}

/*
 * Declares a per-user store of document records, most of them keyed by a user id plus a local file
 * name. Readers return DocumentEchoInfo records. Updaters each change one group of fields; a few
 * return the updated record and most return nothing. A separate group works on NdDocumentEchoInfo
 * records keyed only by a document id. Several queries filter by EchoingFileState values passed as
 * a params array.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.States;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IEchoingDataAdapter
    {
        DocumentEchoInfo UpdateState(string userId, string fileName, EchoingFileState state);

        /// <summary>
        /// Several arguments are nullable (isEcho, stampLocation, accessedDate,
        /// contentServerSupported), so a caller can pass null for any of them. The signature does
        /// not say what null does to the stored value.
        /// </summary>
        DocumentEchoInfo UpdateEchoProperties(string userId, string fileName, EchoingFileState state, int dlpRulesFlag, bool? isEcho, long writeTiks, StampLocation? stampLocation, DateTime? accessedDate, bool? contentServerSupported, int[] latestVersionLabel);

        /// <summary>
        /// Keyed by document id, version number and user id rather than by file name.
        /// latestVersionLabel defaults to null, so callers may omit it.
        /// </summary>
        void UpdateVersionLabel(string documentId, int versionNumber, string userId, string versionLabel, int[] latestVersionLabel = null);

        void UpdateAccessed(string userId, string fileName, DateTime accessed);

        void UpdateLastModified(string userId, string fileName, EchoingFileState state, DateTime lastModified, long writeTicks);

        void UpdateMatchChecksum(string userId, string fileName, string matchChecksum);

        void UpdateWriteTimeTicks(string userId, string fileName, long writeTicks);

        void UpdateBackupWriteTicks(string userId, string fileName, long backupWriteTicks, string backupPath);

        void SaveConflictedStampLocation(string userId, string fileName, StampLocation conflictedStampLocation);

        /// <summary>
        /// writeTicks defaults to null and isLockedByIndependentProcess to false. A plain call
        /// therefore passes only the user, file name, DocumentInfo and state.
        /// </summary>
        DocumentEchoInfo Save(string userId, string fileName, DocumentInfo info, EchoingFileState state, long? writeTicks = null, bool isLockedByIndependentProcess = false);

        void Delete(string userId, string fileName);

        DocumentEchoInfo Read(string userId, string fileName);

        DocumentEchoInfo ReadByLocalFileName(string filePath);

        DocumentEchoInfo ReadByLocalFileNameWithoutNestedProperties(string filePath);

        IEnumerable<DocumentEchoInfo> ReadById(string userId, string id);

        IEnumerable<DocumentEchoInfo> ReadByIdAndVersion(string userId, string id, int version);

        /// <summary>
        /// states is a params array, so callers can list states inline or pass none at all. What an
        /// empty list selects is decided by the implementation.
        /// </summary>
        IEnumerable<DocumentEchoInfo> ReadAllWithoutNestedProperties(string userId, params EchoingFileState[] states);

        /// <summary>
        /// Takes two separate cutoff dates, one named for not-echo documents and one for echo
        /// documents, plus the same params state filter.
        /// </summary>
        IEnumerable<DocumentEchoInfo> ReadExpiredFilesWithoutNestedProperties(
            string userId,
            DateTime notEchoDocumentsExpiredDate,
            DateTime echoDocumentsExpiredDate,
            params EchoingFileState[] states);

        DateTime GetMinAccessed(string userId, params EchoingFileState[] states);

        NdDocumentEchoInfo UpdateProfileAttributes(
            string id,
            List<ProfileAttribute> attributes);

        NdDocumentEchoInfo GetNdDocument(string id);

        void SaveNdDocument(DocumentInfo info);

        void UpdateDocumentName(string documentId, string fileName);

        void UpdateContentServerSupported(DocumentInfo info);

        void UpdateCreatedBy(string id, int version, string createdBy);

        void UpdateIsOfficialVersion(string id, int version, bool isOfficialVersion);

        bool IsFileExistsInDatabase(string fullFileName);

        bool IsBackupFileExistsInDatabase(string backupFileName);

        /// <summary>
        /// Takes any Exception and returns a bool. This lets callers ask the adapter whether a
        /// caught failure is a database access error without knowing the storage's own exception
        /// types.
        /// </summary>
        bool IsDataBaseAccessException(Exception ex);

        void UpdateDocumentVersion(string userId, string filePath, StorageItemInfo info, bool isOfficialVersion);

        IEnumerable<CheckedOutDocInfo> ReadAllCheckoutRecords(string userId);

        NdDocumentEchoInfo UpdateNdDocument(string documentId, DocumentInfo info);

        /// <summary>
        /// Accepts a sequence of search criteria and returns one sequence of existence results.
        /// This lets a caller check many documents in a single call.
        /// </summary>
        IEnumerable<DocumentEchoExistanceInfo> CheckDocumentsEchoExistance(string userId, IEnumerable<DocumentEchoExistanceSearchCriteria> searchCriterias);

        void SaveContentTag(string userId, string filePath, string contentTag);

        void UpdateIndependentProcessLocker(string userId, string filePath, bool independentProcessLockerState);

        void MarkDocumentAsDeletedByDlpPolicy(string filePath);

        string GetVersionLabel(string documentId, int versionNumber, string userId);
    }
}

/*
 * Declares the lifecycle and document operations of an echoing process. Start and Stop control the
 * process. Read-only properties report its state, authentication and connection, and an event
 * carries OnLogoutEventArgs. Methods obtain documents online or offline, upload, check in, rename,
 * delete and close documents. Most outcomes come back wrapped in OperationResult, while the
 * closure and upload calls return void. WorkFolder and ClosedFilesCheckInterval are settable.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Rest.Contracts.Models;

using V1 = ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IEchoingProcess
    {
        event EventHandler<OnLogoutEventArgs> RevokeTokensHandler;

        void Start();

        /// <summary>
        /// Stop takes an enabledAddIn flag and has no default value, so every caller must choose
        /// it.
        /// </summary>
        void Stop(bool enabledAddIn);

        EchoingState State { get; }

        bool IsAuthenticationEnabled { get; }

        ConnectionToZentaNorState ConnectionToZentaNorState { get; }

        bool HasUploadingStatesDocuments();

        /// <summary>
        /// version is a nullable int, so callers may omit a specific version. All trailing flags
        /// default to false or null. A call needs only the id, version, mode, initialization place
        /// and openAsNewVersionInfo.
        /// </summary>
        OperationResult<ObtainDocumentResult> ObtainDocument(string id, int? version, ObtainDocumentMode mode, Models.Splunk.ObtainProcessInitializedPlace obtainProcessInitializedPlace,
            OpenAsNewVersionInfo openAsNewVersionInfo, bool? addToRecents = null, bool handleEntityNotFound = false, bool isObtainingFormIndependentProcess = false, bool checkDocumentOrVersionIsDeleted = false, bool isPrintRequest = false);

        /// <summary>
        /// Offline counterpart of ObtainDocument. It returns OfflineObtainDocumentResult and takes
        /// far fewer options.
        /// </summary>
        OperationResult<OfflineObtainDocumentResult> ObtainDocumentOffline(string id, int? version, ObtainDocumentMode mode, bool isPrintRequest = false);
        OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info, bool isEchoingAttachment = false);

        OperationResult<OfflineObtainDocumentResult> ObtainDocumentAttachmentOffline(StorageItemAttacmentInfo info);

        ExtensibilityResult Checkin(string filePath);

        /// <summary>
        /// One overload of Upload takes a document id and version. The other overload further down
        /// takes a local path plus optional flags.
        /// </summary>
        void Upload(string id, int version);

        bool EchoExists(string envelopeId, int versionNumber);

        string CreateUniqueAttachment(string documentName, string sourceFileName, bool convertToPdf, bool closeDocument, string versionLabel = null, string attachmentFolder = null);

        OperationResult<StorageItemInfo> CreateUnofficialVersionForAttachment(DocumentInfo documentInfo, string sourceFileName);

        string RenameAttachment(string attachmentFileName, string documentName, string versionLabel, string attachmentFolder = null);

        void StartExtensibilityClientUploads(string clientId);

        OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName);

        OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName);

        OperationResult<bool> ObtainAndSaveCurrentUserInfo();

        /// <summary>
        /// Unlike the same-named method on IEchoingServiceAdapter, doUpload has no default here.
        /// Callers must pass it explicitly.
        /// </summary>
        void ProcessDocumentClosure(string fileName, bool doUpload, bool raiseEvent = true, bool resetIndependentProcessLocker = false, bool forceDeleteFileAfterClosing = false, bool deleteIfUploadFailed = false,
            int? previousOfficialVersion = null, bool setOfficialOnUpload = false, bool tryToWaitForFileUnlockingOnUpload = false);

        /// <summary>
        /// previousOfficialVersion is nullable and defaults to null. The two force flags default to
        /// false.
        /// </summary>
        OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, int? previousOfficialVersion = null, bool forceRemove = false, bool forceEchoRecordRemove = false);

        OperationResult DeleteDocumentShell(string id);

        OperationResult DeleteDocument(string id, bool forceRemove = false, bool forceEchoRecordRemove = false);

        void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName);

        void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo);

        OperationResult UpdateDocumentInfo(string id, List<ProfileAttribute> profile, string newDocumentName, bool? allowClosed = null);

        OperationResult<V1.NdDocumentInformation> UpdateContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name);

        /// <summary>
        /// Only localPath and addToRecent are required. retryUploads is the one optional flag that
        /// defaults to true; the others default to false or null.
        /// </summary>
        void Upload(
            string localPath,
            bool addToRecent,
            bool persistLastModified = false,
            bool retryUploads = true,
            bool logOverwriteAction = false,
            string originalDocumentName = null,
            bool deleteIfFailed = false,
            int? previousOfficialVersion = null,
            bool setOfficial = false);

        void SubscribeDocumentInfoUpdate();

        void UnsubscribeDocumentInfoUpdate();

        /// <summary>
        /// Same signature as UploadFile on IEchoingServiceAdapter. The two optional booleans
        /// concern copying the file into the echo folder and both default to false.
        /// </summary>
        OperationResult<DocumentInfo> UploadFile(
            string filePath,
            string documentName,
            StorageItemInfo filingContainer,
            List<ProfileAttribute> attributes,
            EmailMetadata emailMetadata = null,
            DateTime? emailSentDate = null,
            bool waitForFileCopyingToEchoFolder = false,
            bool deleteFileAfterCopyingToEchoFolder = false);

        string WorkFolder { get; set; }
        /// <summary>
        /// An int property whose unit is not stated in the signature.
        /// </summary>
        int ClosedFilesCheckInterval { get; set; }
    }
}

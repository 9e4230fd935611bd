/*
 * Declares the broad service surface used around echoed documents. It covers obtaining and opening
 * documents, saving and uploading, profiles, permissions, locks, email creation, attachments,
 * duplicate search, and many user or cabinet setting getters. Calls that reach a remote service or
 * can fail return OperationResult or OperationResult<T>. Local record lookups return
 * DocumentEchoInfo directly. Many members are keyed by a local file path, and others by a document
 * id, cabinet id or StorageItemInfo. Optional operationId parameters appear on several create,
 * search and preview calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;

using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;

using V1 = ZentaNor.Rest.Contracts.Models.V1;
using V2 = ZentaNor.Rest.Contracts.Models.V2;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Extends IAreaAwareClass, so any implementation must also satisfy that interface.
    /// </summary>
    public interface IEchoingServiceAdapter: IAreaAwareClass
    {
        /// <summary>
        /// Creates a backup file name for an explicit user. The next method does the same for the
        /// current user and needs no user id.
        /// </summary>
        string CreateUniqueBackupFileForUser(string userId, string fileName);

        string CreateUniqueBackupFileForCurrentUser(string fileName);

        void StartClearBackupFolderTimer();
        /// <summary>
        /// This and the following methods come in getter/setter pairs. The conflict behavior is
        /// nullable on both sides, so a caller can clear it by passing null.
        /// </summary>
        bool GetDontShowStampConflictDialog();
        void SetDontShowStampConflictDialog(bool value);

        OnConflictBehavior? GetOnConflictDefaultBehavior();
        void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior);

        /// <summary>
        /// Takes a StorageItemVersionInfo instead of the id and version that
        /// IEchoingProcess.ObtainDocument takes. It has a single optional flag.
        /// </summary>
        OperationResult<ObtainDocumentResult> ObtainDocument(StorageItemVersionInfo info, ObtainDocumentMode mode, ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess = false);

        OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info);

        /// <summary>
        /// modified, allowClosedAttributes and operationId are all optional. The directory is
        /// identified by directoryId together with the isCabinetDestination flag.
        /// </summary>
        OperationResult<DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo, EmailMetadata messageInfo, DateTime? modified = null, bool? allowClosedAttributes = null, string operationId = null);

        OperationResult<DocumentEchoInfo> CreateDocumentForOutlookAttachment(bool isCabinetDestination,
                                                                             string directoryId,
                                                                             DocumentInfo documentInfo,
                                                                             bool? allowClosedAttributes = null,
                                                                             string operationId = null);

        /// <summary>
        /// Only operationId is optional. All the search inputs, including permissions and profile
        /// attributes, must be supplied.
        /// </summary>
        OperationResult<DuplicationSearchResult> SearchDuplicates(
                                                    string cabinetId,
                                                    StorageItemType directoryType,
                                                    string directoryId,
                                                    string parentWorkspaceId,
                                                    EmailDuplicateSearchData emailDuplicateSearchData,
                                                    List<ProfileAttribute> profileAttributes,
                                                    List<V1.NdDocumentPermission> permissions,
                                                    string operationId = null);

        void SaveDocument(SaveDocumentParameters parameters);

        OperationResult DeleteEmailShell(string id);

        OperationResult DeleteDocument(string id);

        OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, int? previousOfficialVersion = null);

        DocumentEchoInfo GetDocumentEchoInfo(string fullFileName);

        DocumentEchoInfo GetDocumentEchoInfoByIdAndVersion(string documentId, int versionNumber);

        DocumentEchoInfo ReadByLocalFileName(string filePath);

        /// <summary>
        /// Returns a DocumentEchoInfo for a file path; the name marks the official flag as updated.
        /// GetFreshDocumentEchoInfo further down is a separate lookup by path.
        /// </summary>
        DocumentEchoInfo GetDocumentEchoInfoWithUpdatedIsOfficialFlag(string fullFileName);

        string GetHostName();

        StampLocation GetStampLocation();

        /// <summary>
        /// Save and SaveContent both take a SaveModel and return a BaseAfterSaveCommand inside an
        /// OperationResult. This hands the caller a follow-up command.
        /// </summary>
        OperationResult<BaseAfterSaveCommand> Save(SaveModel model);

        /// <summary>
        /// freezeAcl is a nullable bool, so the caller can leave it unspecified.
        /// </summary>
        OperationResult UpdateDocumentPermissions(string envelopeId, ICollection<V1.NdDocumentPermission> permissions, bool? freezeAcl);

        OperationResult UpdateContainerPermissions(string cabinetId, string containerId, ICollection<V1.NdDocumentPermission> permissions);

        OperationResult<BaseAfterSaveCommand> SaveContent(SaveModel model);

        /// <summary>
        /// Here doUpload defaults to false. A call with only a file name therefore does not request
        /// an upload.
        /// </summary>
        void ProcessDocumentClosure(string fileName, bool doUpload = false, bool raiseEvent = true, bool resetIndependentProcessLocker = false, bool forceDeleteFileAfterClosing = false, bool deleteIfUploadFailed = false,
            int? previousOfficialVersion = null, bool setOfficialOnUpload = false, bool tryToWaitForFileUnlockingOnUpload = false);

        /// <summary>
        /// Returns an unnamed Tuple: Item1 is a string and Item2 a bool. The signature does not
        /// name either part.
        /// </summary>
        Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers);

        void SaveConflictedStampLocation(string fullFileName, StampLocation conflictedStampLocation);

        OperationResult<NdDirectoryMetadata> GetMetadata(string cabinet, List<V1.NdDocumentAttribute> attributes);

        bool IsFileExistsInDatabase(string fullFileName);

        void SaveRecentProfileTemplate(V1.NdProfileTemplate profileTemplate, string cabinetId);

        V1.NdProfileTemplate GetRecentProfileTemplate(string cabinetId);

        /// <summary>
        /// Both tick updaters take long values keyed by the local file name, not by a user id.
        /// </summary>
        void UpdateWriteTimeTicks(string localFileName, long writeTicks);

        void UpdateAccessedTimeTicks(string localFileName, long accessedTicks);

        string GetBackupFolder();

        string GetAttachmentsFolder();

        /// <summary>
        /// OpenDocument takes one request. OpenDocuments and OpenReadOnlyAttachments each take a
        /// list of the same request type.
        /// </summary>
        void OpenDocument(ObtainDocumentWorkerRequest request);

        void OpenDocuments(List<ObtainDocumentWorkerRequest> requests);

        void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests);

        OperationResult<V1.NdCabinetSettings> GetCabinetSettings(string cabinetId);
        
        OperationResult<CabinetInfo> GetCabinetInfo(string id);

        string CreateUniqueAttachmentByNameAndSource(CreateUniqueAttachmentRequest request);

        OperationResult<string> GetCurrentUserId();
        NavigationSettings GetNavigationSettings();

        OperationResult<List<V1.NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo);

        void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType);

        /// <summary>
        /// Takes a client id and client secret alongside the document and user ids.
        /// setIsOfficialOnUpload has no default.
        /// </summary>
        void AddTaskQueueItem(string docId, string userId, string clientId, string clientSecret, bool setIsOfficialOnUpload);

        void SaveExtensibilityTitle(string clientId, string title);

        string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData);

        OperationResult SetDocumentProfile(string id, List<ProfileAttribute> attributes);

        void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName);
        bool GetPromptFileEmails();
        bool GetDeleteEmailsFromOutlook();

        string CreateUniqueFolderInAttachmentsFolder();
        string CreateZipArchive(List<string> files, string archiveName);
        int GetMaxAllowedAttachmentNameLength();
        bool GetShowExtOutlookFeatures();
        bool GetAllowFolderViewUpdate();
        RetainProfileAttributeMode GetRetainProfileAttributesMode();
        bool GetShowCompareDocuments();
        OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName);
        OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName);

        /// <summary>
        /// Registers an attachment record and returns it. The methods that follow locate an
        /// attachment by its documentAttachmentPath, not by document id.
        /// </summary>
        DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(
            string documentId,
            string attachmentName,
            string attachmentExtension,
            string description,
            string type,
            DateTime? attachmentCreationDate,
            EchoingFileState attachmentState);

        void DeleteDocumentAttachment(string documentAttachmentPath);

        void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo);

        DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath);

        void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState);

        /// <summary>
        /// The last-used date is passed as a long rather than a DateTime.
        /// </summary>
        void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate);

        DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath);

        /// <summary>
        /// Takes an explicit user id, unlike most path-keyed methods here, and returns the updated
        /// record in an OperationResult.
        /// </summary>
        OperationResult<DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, EchoingFileState state);

        /// <summary>
        /// Returns a Task, so callers can await it. The attachment-based email methods that follow
        /// return void.
        /// </summary>
        Task CreateEmailWithDocumentsLinks(List<DocumentLinkInfo> documentLinksInfo);

        void CreateEmailWithDocumentsAttachments(List<EmailDocumentAttachmentInfo> documentsInfo);

        void CreateEmailWithDownloadedDocument(string tempFilePath, DocumentEchoInfo echoInfo);

        void CreateEmailWithDocumentsAttachmentsAndLinks(List<EmailDocumentAttachmentInfo> documentsInfo, List<DocumentLinkInfo> documentLinksInfo);
        OperationResult<V1.GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId = null);
        /// <summary>
        /// childAttributeValue is optional. The workspace is identified by a cabinet id and a
        /// parent attribute value.
        /// </summary>
        OperationResult<V1.GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null);

        void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState);
        OperationResult<V1.NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType);
        OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType);
        void ForceCloseAttachment(string fileName);
        /// <summary>
        /// allowClosed is a nullable bool defaulting to null. The container counterpart on the next
        /// line takes a StorageItemInfo instead of an id.
        /// </summary>
        OperationResult SetDocumentInfo(string id, List<ProfileAttribute> profile, string name, bool? allowClosed = null);
        OperationResult<V1.NdDocumentInformation> SetContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name);
        /// <summary>
        /// version is passed as a string here, while most other members take an int version number.
        /// </summary>
        OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version, ApiVersion apiVersion, string operationId = null);
        OperationResult<UserInfo> GetUserInfoById(string userId);
        bool GetPreserveAttachmentMarkup();
        bool GetWordAllowBackgroundSaving();
        void RespondEmail(DocumentInfo email, EmailResponseType responseType);
        /// <summary>
        /// Lock takes a comment and Unlock takes only the id. The current state is read through
        /// GetDocumentLockStatus.
        /// </summary>
        OperationResult Lock(string id, string comment);
        OperationResult Unlock(string id);
        OperationResult<V2.LockInfoModel> GetDocumentLockStatus(string documentId);
        OperationResult<string> GetDocumentCabinetId(string documentId);
        OperationResult<string> GetDocumentRepositoryId(string documentId);
        NdDocumentEchoInfo GetNdDocumentInfo(string documentId);
        ConnectionToZentaNorState GetConnectionToZentaNorState();
        OperationResult<List<V2.UserGroup>> GetCabinetUserGroups(string cabinetId);
        OperationResult<List<V2.UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId);
        OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId);
        /// <summary>
        /// Needs the item id and type, a CabinetInfo, and the profile attribute values to produce
        /// the default ACL.
        /// </summary>
        OperationResult<ItemPermissionsInfo> GetDefaultACL(string id, StorageItemType itemType, CabinetInfo cabinetInfo, IList<V2.ProfileValue> profileAttributes);
        OperationResult<DocumentInfo> UploadFile(
            string filePath,
            string documentName,
            StorageItemInfo filingContainer,
            List<ProfileAttribute> attributes,
            EmailMetadata emailMetadata = null,
            DateTime? emailSentDate = null,
            bool waitForFileCopyingToEchoFolder = false,
            bool deleteFileAfterCopyingToEchoFolder = false);

        OperationResult LinkDocuments(string documentId, List<string> documentsForLinking);

        /// <summary>
        /// Same parameters as GetVersionLabel on IEchoingDataAdapter: document id, version number
        /// and user id.
        /// </summary>
        string GetVersionLabel(string documentId, int versionNumber, string userId);

        int GetOutlookEmailUploadLimit();
        RegionStates GetOutlookNavigationPaneRegionState();

        /// <summary>
        /// hostName and userName are required. Subject, recipients, text, secured-link download
        /// permission and expiration date are all optional.
        /// </summary>
        Task CreateEmailWithDocumentsLinksExtended(List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject = null, List<string> recipients = null, string text = null, bool allowDownloadForSecuredLinks = false, DateTime? expirationDate = null);

        string GetCurrentUserName();
        /// <summary>
        /// Paired with UpdateNdLocationColumnInfo. Both are keyed by folder id and view name.
        /// </summary>
        bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName);
        void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded);
        bool GetDeliverSecuredLinkEnabled();

        bool GetDeDupeEML();
        bool GetSaveEmailBodiesWithRdo();

        OperationResult<StorageItemInfo> GetContainerInfo(string id, string operationId = null);
        bool GetConvertToMht();
        string GetCompareDialogExtendedExtensions();
        bool GetFileSMIMEDecrypted();

        OperationResult<List<string>> GetUserGroups();
    }
}

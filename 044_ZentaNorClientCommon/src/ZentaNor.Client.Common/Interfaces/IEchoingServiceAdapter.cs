using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Interfaces
{
    /// <summary>
    /// Entry point for echoing work: local echo copies of server documents, backups, attachments
    /// and the user settings they rely on.
    /// </summary>
    public interface IEchoingServiceAdapter
    {
        string CreateUniqueBackupFileForUser(string userId, string fileName);

        /// <summary>
        /// Unlike CreateUniqueBackupFileForUser, this takes no user id, so the implementation
        /// decides which user owns the backup.
        /// </summary>
        string CreateUniqueBackupFileForCurrentUser(string fileName);

        bool GetDontShowStampConflictDialog();

        void SetDontShowStampConflictDialog(bool value);

        /// <summary>
        /// The result is nullable and SetConflictDefaultBehavior accepts null, so callers need a
        /// fallback when no default is stored.
        /// </summary>
        OnConflictBehavior? GetOnConflictDefaultBehavior();

        void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior);

        /// <summary>
        /// Obtains the document version information from the server and waits until it is downloaded to echoing location (if the documents is not downloaded yet) 
        /// </summary>
        /// <param name="info">Document version info</param>
        /// <param name="mode">Specifies what action the caller wants to perform with the document</param>
        /// <param name="description">Document version description</param>
        /// <returns>Information about document version downloaded to echoing location</returns>
        OperationResult<ObtainDocumentResult> ObtainDocument(StorageItemVersionInfo info, ObtainDocumentMode mode, string description);

        /// <summary>
        /// Obtains the document version information from the server and waits until it is downloaded to echoing location (if it is not there yet)
        /// </summary>
        /// <param name="info">Document version info</param>
        /// <returns>Information about the document version downloaded to echoing location</returns>
        OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info);

        /// <summary>
        /// Both modified and operationId are optional and default to null.
        /// </summary>
        OperationResult<DocumentEchoInfo> CreateMessage(bool isCabinetDestination, string directoryId, DocumentInfo documentInfo, EmailMetadata messageInfo, DateTime? modified = null, string operationId = null);

        /// <summary>
        /// cabinetId, directoryType and directoryId together pick the filing target; operationId is
        /// optional and defaults to null.
        /// </summary>
        OperationResult<string> TryFileEmail(string cabinetId, StorageItemType directoryType, string directoryId, EmailDuplicateSearchData emailDuplicateSearchData,
            List<ProfileAttribute> profileAttributes, string documentId, string operationId = null);

        /// <summary>
        /// Uploads are retried unless retryUploads is passed as false, and the last-modified time
        /// is kept only when persistLastModified is true.
        /// </summary>
        void SaveDocument(string localFileName, bool addToRecent, bool persistLastModified = false, bool retryUploads = true);

        OperationResult DeleteDocument(string id);

        /// <summary>
        /// previousOfficialVersion is optional; leaving it out passes null.
        /// </summary>
        OperationResult DeleteDocumentVersion(string id, int documentVersion, string localFileName, int? previousOfficialVersion = null);

        /// <summary>
        /// Four methods here return DocumentEchoInfo for a path, each a separate member. Swapping
        /// one for another can change the result.
        /// </summary>
        DocumentEchoInfo GetDocumentEchoInfo(string fullFileName);

        DocumentEchoInfo ReadByLocalFileName(string filePath);

        DocumentEchoInfo GetDocumentEchoInfoWithUpdatedIsOfficialFlag(string fullFileName);

        string GetHostName();

        /// <summary>
        /// Is called every time when it is needed to provide Stamp Location.
        /// </summary>
        StampLocation GetStampLocation();

        /// <summary>
        /// Save and SaveContent take the same SaveModel and return the same after-save command
        /// type, but they are separate contracts.
        /// </summary>
        OperationResult<BaseAfterSaveCommand> Save(SaveModel model);

        OperationResult<BaseAfterSaveCommand> SaveContent(SaveModel model);

        /// <summary>
        /// The document is uploaded on closure only when doUpload is passed as true.
        /// </summary>
        void ProcessDocumentClosure(string fileName, bool doUpload = false);

        /// <summary>
        /// Same signature as INdWebBridge.SearchDocumentsByIdentifiersUrl. The tuple holds the
        /// search URL and whether that URL is callback based.
        /// </summary>
        Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers);

        void SaveConflictedStampLocation(string fullFileName, StampLocation conflictedStampLocation);

        OperationResult<NdDirectoryMetadata> GetMetadata(string cabinet, List<NdDocumentAttribute> attributes);

        bool IsFileExistsInDatabase(string fullFileName);

        void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId);

        NdProfileTemplate GetRecentProfileTemplate(string cabinetId);

        /// <summary>
        /// writeTicks is a long tick count, the same form IFileInfoHelper.GetLastWriteTimeTicksUtc
        /// returns.
        /// </summary>
        void UpdateWriteTimeTicks(string localFileName, long writeTicks);

        string GetBackupFolder();
        string GetAttachmentsFolder();

        /// <summary>
        /// There are single-document, batch and read-only-attachment variants. Pick the one that
        /// matches what is being opened.
        /// </summary>
        void OpenDocument(ObtainDocumentWorkerRequest request);

        void OpenDocuments(List<ObtainDocumentWorkerRequest> requests);

        void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests);

        OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId);

        OperationResult<CabinetInfo> GetCabinetInfo(string id);

        /// <summary>
        /// Conversion to PDF happens only when convertToPdf is passed as true.
        /// </summary>
        string CreateUniqueAttachmentByNameAndSource(string desiredFileName, string sourceFileName, bool convertToPdf = false);

        OperationResult<string> GetCurrentUserId();

        NavigationSettings GetNavigationSettings();

        #region Save Dialog-related Commands
        /// <summary>
        /// Same signature as INdFileExplorerAdapter.GetItemPermissions.
        /// </summary>
        OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo);

        void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType);

        bool ShowOutlookInstructionTips(bool? showTips = null);
        #endregion

        void AddTaskQueueItem(string docId, string userId, string clientId, string clientSecret);

        void SaveExtensibilityTitle(string clientId, string title);

        string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData);

        OperationResult SetDocumentProfile(string id, List<ProfileAttribute> attributes);

        /// <summary>
        /// Same signature as INdFileExplorerAdapter.CreateDocumentCopy. documentVersion defaults to
        /// null.
        /// </summary>
        OperationResult<StorageItemInfo> CreateDocumentCopy(StorageItemInfo filingContainer, List<ProfileAttribute> attributes,
            string documentId, string documentName, int? documentVersion = null);

        void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName);

        bool GetPromptFileEmails();

        bool GetDeleteEmailsFromOutlook();

        string CreateUniqueFolderInAttachmentsFolder();

        string CreateZipArchive(List<string> files, string archiveName);

        int GetMaxAllowedAttachmentNameLength();

        bool GetShowExtOutlookFeatures();

        #region Profile Retaining Feature

        /// <summary>
        /// Returns the same enum that IEmailFilingSettings.RetainProfileAttributesSetting stores.
        /// </summary>
        RetainProfileAttributeMode GetRetainProfileAttributesMode();

        #endregion

        #region Compare Documents Feature

        bool GetShowCompareDocuments();

        #endregion

        /// <summary>
        /// Check both the operation outcome and the returned bool.
        /// </summary>
        OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName);

        /// <summary>
        /// Registers a unique echoing related folder and file locations, using the provided inputs,
        /// as well as targeting the appropriate backing folder(s) and files with the NdDocumentAttachmentID and create date
        /// </summary>
        /// <param name="documentId">The Id of the document (only used for naming attachment location, not for persistence)</param>
        /// <param name="attachmentName">The attachment name</param>
        /// <param name="attachmentExtension">The attachment extension (pulled from the attachmentName, if blank)</param>
        /// <param name="description">The description of the attachment</param>
        /// <param name="type">The attachment type (email or other)</param>
        /// <param name="attachmentState">The attachment state to set immediately upon registration (downloadable or downloaded, primarily)</param>
        /// <returns>The DocumentAttachmentEchoInfo that references the generated backing folder/file, the new DocAttachmentId, and create date</returns>
        DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension, string description, string type, EchoingFileState attachmentState);

        /// <summary>
        /// Deletes the folder containing an attachment file
        /// </summary>
        /// <param name="documentAttachmentPath">The full echo folder/file path</param>
        void DeleteDocumentAttachment(string documentAttachmentPath);

        /// <summary>
        /// Uploads a file to the server, transferring the timestamp (forced to the use the create date)
        /// </summary>
        /// <param name="documentAttachmentEchoInfo">The DocumentAttachmentEchoInfo reference pointing to the uploadable file</param>
        void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo);

        /// <summary>
        /// Obtains the document attachment information (normally after downloading from the server)
        /// </summary>
        /// <param name="documentAttachmentPath">The full echo folder/file path</param>
        /// <returns>The ever important DocumentAttachmentEchoInfo</returns>
        DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath);

        /// <summary>
        /// Updates the attachment state
        /// </summary>
        /// <param name="documentAttachmentPath">The full echo folder/file path</param>
        /// <param name="attachmentState">The new EchoingFileState value</param>
        void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState);

        /// <summary>
        /// Updates our permanent local reference of the attachment create date file time
        /// </summary>
        /// <param name="documentAttachmentPath"></param>
        /// <param name="attachmentCreateTime"></param>
        void UpdateAttachmentCreateDate(string documentAttachmentPath, long attachmentCreateTime);

        DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath);
    }
}

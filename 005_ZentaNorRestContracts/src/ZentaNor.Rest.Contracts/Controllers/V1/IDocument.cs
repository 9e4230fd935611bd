using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Helpers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Documents services.
    /// </summary>
    public interface IDocument
    {
        /// <summary>
        /// Gets the information of an existing document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="getHold">true if you want the hold information; false if you do not want the hold information.</param>
        /// <param name="token">The token.</param>
        /// <param name="getVersions">true to get version info; false otherwise</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting attribute values</param>
        /// <returns>OperationResult of <see cref="NdDocumentInformation"/></returns>
        OperationResult<NdDocumentInformation> GetDocumentInfo(string id,
                                                               bool getHold = false,
                                                               CancellationToken token = default(CancellationToken),
                                                               bool getVersions = false,
                                                               bool useLongName = false);

        /// <summary>
        /// Gets locations of the document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult of <see cref="NdDocumentLocations"/></returns>
        OperationResult<NdDocumentLocations> GetDocumentLocations(string id, 
                                                                  CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets the information of an existing document.
        /// </summary>
        /// <param name="documentId">The document ID.</param>
        /// <param name="token">The token.</param>
        /// <param name="versionNumber">The document version number.</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting attribute values</param>
        /// <returns>OperationResult of <see cref="NdVersionInformation"/></returns>
        OperationResult<NdVersionInformation> GetVersionInfo(string documentId,
                                                             int versionNumber,
                                                             CancellationToken token = default(CancellationToken),
                                                             bool useLongName = false);

        /// <summary>
        /// Sets the information of an existing document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="profile">The document attributes.</param>
        /// <param name="allowClosed">Allows closed values.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult</returns>
        OperationResult SetDocumentInfo(string id, IEnumerable<NdDocumentAttribute> profile, bool? allowClosed = null, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets the permission of an existing document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult of array <see cref="NdDocumentPermission"/></returns>
        OperationResult<NdDocumentPermission[]> GetDocumentPermission(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Sets an existing official version id.
        /// </summary>
        /// <param name="id">The document id.</param>
        /// <param name="acl"><see cref="NdDocumentPermission"/></param>
        /// <param name="ignoreIUG">true means one Identity per Group is ignored</param>
        /// <returns>OperationResult</returns>
        OperationResult SetDocumentAcl(string id, IEnumerable<NdDocumentPermission> acl, bool ignoreIUG = false);

        /// <summary>
        /// Download a document version
        /// </summary>
        /// <param name="id">The document id</param>
        /// <param name="documentStream">Destination stream</param>
        /// <param name="checkout">Set checked out</param>
        /// <param name="addToRecent">Add to recent list</param>
        /// <param name="version">Document version. If null or empty the latest version will be used</param>
        /// <returns>OperationResult</returns>
        OperationResult ReadDocument(string id, Stream documentStream, bool checkout, bool addToRecent, int? version = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Creates a document
        /// </summary>
        /// <param name="directoryId">Destination directory id</param>
        /// <param name="fileName">The document name. A file name is a local or network name that uniquely identifies a file within a directory. It comprises a base name and an extension, separated by a period.</param>
        /// <param name="attributes">The list of attributes</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <param name="checkOut">Create and mark the document checked out</param>
        /// <param name="ignoreIUG">true means one Identity per Group is ignored</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <returns><see cref="OperationResult{NdDocumentInformation}"/></returns>
        OperationResult<NdDocumentInformation> CreateDocument(string directoryId, bool isCabinetDestination, string fileName, IEnumerable<NdDocumentAttribute> attributes, IEnumerable<NdDocumentPermission> permissions, bool addToRecent, bool checkOut, bool ignoreIUG = false, CancellationToken token = default(CancellationToken), bool? freezeAcl = null, bool? allowClosed = null, int indexingPriority = 100);

        /// <summary>
        /// Creates and uploads a document.
        /// </summary>
        /// <remarks>Doesn't support in the current version.</remarks>
        /// <param name="directoryId">Destination directory id</param>      
        /// <param name="fileName">The document name. A file name is a local or network name that uniquely identifies a file within a directory. It comprises a base name and an extension, separated by a period.</param>
        /// <param name="data">Document data</param>
        /// <param name="attributes">The list of attributes</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <param name="checkOut">Create and mark the document checked out</param>
        /// <returns><see cref="OperationResult{NdDocumentInformation}"/></returns>
        OperationResult<NdDocumentInformation> UploadDocument(string directoryId, bool isCabinetDestination, string fileName, Stream data, IEnumerable<NdDocumentAttribute> attributes, IEnumerable<NdDocumentPermission> permissions, bool addToRecent, bool checkOut);

        /// <summary>
        /// Creates and uploads a document from source file.
        /// </summary>
        /// <param name="directoryId">Destination directory id</param>
        /// <param name="replicaId">The replica ID.</param>
        /// <param name="sourceFileName">Name of stored attached file on VIM</param>
        /// <param name="fileName">The document name. A file name is a local or network name that uniquely identifies a file within a directory. It comprises a base name and an extension, separated by a period.</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <returns><see cref="OperationResult{NdDocumentInformation}"/></returns>
        OperationResult<NdDocumentInformation> UploadDocument(string directoryId, string replicaId, string sourceFileName, string fileName, bool addToRecent, DateTime createdDateUtc, DateTime modifiedDateUtc);

        /// <summary>
        /// Creates a document
        /// </summary>
        /// <param name="directoryId">Destination directory id</param>
        /// <param name="replicaId">The replica ID.</param>
        /// <param name="fileName">The document name. A file name is a local or network name that uniquely identifies a file within a directory. It comprises a base name and an extension, separated by a period.</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <returns><see cref="OperationResult{NdDocumentInformation}"/></returns>
        OperationResult<NdDocumentInformation> CreateDocument(string directoryId, string replicaId, string fileName, bool addToRecent, DateTime createdDateUtc, DateTime modifiedDateUtc);

        /// <summary>
        /// Updates the document create and modify date, Document Type and Extension, and get latest checkout status.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="sourceFileName">Name of stored attached file on VIM</param>
        /// <param name="extension">Extension of new stored attached file.</param>
        /// <param name="isOfficial">Marks new attachment document official version.</param>
        /// <returns>OperationResult</returns>
        OperationResult<NdDocumentStat> UploadDocumentVersion(string id, string sourceFileName, string extension, bool isOfficial);

        /// <summary>
        /// Uploads document.
        /// </summary>
        /// <param name="directoryId">Destination directory id</param>
        /// <param name="fileName">The document name. A file name is a local or network name that uniquely identifies a file within a directory. It comprises a base name and an extension, separated by a period.</param>
        /// <param name="data">The file data</param>
        /// <param name="attributes">The list of attributes</param>
        /// <param name="messageInfo">Information about the message to be uploaded.</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <param name="checkOut">Create and mark the document checked out</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="ignoreIUG">true means one Identity per Group is ignored</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <exception cref="OperationCanceledException"> Canceled by token</exception>
        /// <returns>OperationResult</returns>
        OperationResult<NdDocumentInformation> CreateMessage(string directoryId,
                                                             bool isCabinetDestination,
                                                             string fileName,
                                                             byte[] data,
                                                             IEnumerable<NdDocumentAttribute> attributes,
                                                             IEnumerable<NdDocumentPermission> permissions,
                                                             string messageInfo,
                                                             string modifiedJsonDate,
                                                             bool addToRecent,
                                                             bool checkOut,
                                                             CancellationToken token = default(CancellationToken),
                                                             bool ignoreIUG = false,
                                                             bool? freezeAcl = null,
                                                             bool? allowClosed = null,
                                                             int indexingPriority = 100);

        /// <summary>
        /// Updates the document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="replicaId">The replica ID.</param>
        /// <param name="sourceFileName">Name of stored attached file on VIM</param>      
        /// <param name="checkOutRequired">Creates the checked out document.</param>
        /// <param name="documentModifiedDate">Last modified date of new document.</param>
        /// <returns>OperationResult of <see cref="NdDocumentStat"/></returns>
        OperationResult<NdDocumentStat> UpdateDocument(string id, string replicaId, string sourceFileName, CheckOutState checkOutRequired, DateTime documentModifiedDate);

        /// <summary>
        /// Updates document version info
        /// </summary>
        OperationResult<NdDocumentStat> UpdateDocumentVersion(string id, int version, string replicaId, string sourceFileName, DateTime versionModifiedDate);

        /// <summary>
        /// Updates the document version.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="version">The version number.</param>
        /// <param name="sourceFileName">Name of stored attached file on VIM.</param>
        /// <param name="versionModifiedDate">Date on the file system.</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <param name="persistLastModified">Set the document last modified date to the END user's current time.</param>
        /// <param name="persistEmail">When parameter set as 'true', document created\last modified field value will be set as only date part of last modified date in document version.</param>
        /// <param name="checkOutRequired">Creates the checked out document.</param>
        /// <param name="contentTag">The content tag.</param>
        /// <param name="matchContentTag">String to match content tag.</param>
        /// <param name="contentServerSupported">The Content Server supported.</param>
        /// <param name="setOfficial">Sets official version</param>
        /// <param name="token">The token.</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <param name="checksumAlgorithm">The checksum algorithm.</param>
        /// <param name="checksum">The checksum.</param>
        /// <returns><see cref="OperationResult{NdDocumentStat}"/></returns>
        OperationResult<NdDocumentStat> UpdateDocumentVersion(string id,
                                                              int version,
                                                              string sourceFileName,
                                                              DateTime? versionModifiedDate,
                                                              bool addToRecent,
                                                              bool persistLastModified,
                                                              bool persistEmail = false,
                                                              bool checkOutRequired = true,
                                                              string contentTag = null,
                                                              string matchContentTag = null,
                                                              bool contentServerSupported = false,
                                                              bool setOfficial = false,
                                                              DateTime? modified = null,
                                                              CancellationToken token = default(CancellationToken),
                                                              int indexingPriority = 110,
                                                              string checksumAlgorithm = null,
                                                              string checksum = null);

        /// <summary>
        /// Creates a new version
        /// </summary>
        /// <param name="id">Document id</param>
        /// <param name="extension">New version extension</param>
        /// <param name="description">New version description</param>
        /// <param name="versionName">New version name</param>
        /// <param name="isOfficial">Set as official version</param>
        /// <param name="isSubVersion">Is suverson</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <param name="checkOutRequired">Creates the checked out document.</param>
        /// <param name="checkOut">Creates the checked out document.</param>
        /// <param name="copyContent">Copy content from latest official version</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <returns>Document stat</returns>
        OperationResult<NdDocumentStat> CreateDocumentVersionFromOfficialVersion(string id, string extension, string description, string versionName, bool isOfficial, bool isSubVersion, bool addToRecent, CheckOutState checkOutRequired, bool checkOut, bool copyContent = true, int indexingPriority = 110);

        /// <summary>
        /// Creates new document version from the specified version
        /// </summary>
        /// <param name="id">Document id</param>
        /// <param name="extension">New version extension</param>
        /// <param name="description">New version description</param>
        /// <param name="versionName">New version name</param>
        /// <param name="isOfficial">Set as official version</param>
        /// <param name="isSubVersion">Is suverson</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <param name="sourceVersion">Version to copy</param>
        /// <param name="checkOutRequired">Creates the checked out document.</param>
        /// <param name="checkOut">Creates the checked out document.</param>
        /// <param name="copyContent">Copy content from specified version</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <returns>Document stat</returns>
        OperationResult<NdDocumentStat> CreateDocumentVersionFromVersion(string id, string extension, string description, string versionName, bool isOfficial, bool isSubVersion, bool addToRecent, int sourceVersion, CheckOutState checkOutRequired, bool checkOut, bool copyContent = true, int indexingPriority = 110);

        /// <summary>
        /// Sets an existing official version id.
        /// </summary>
        /// <param name="id">The document id.</param>
        /// <param name="version">The version number.</param>
        /// <returns>OperationResult</returns>
        OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version);

        /// <summary>
        /// Checks in the document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult Checkin(string id);

        /// <summary>
        /// Checks out the document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="addToRecent">Add current activity to recent activities of user.</param>
        /// <param name="version">The specific document version.</param>
        /// <param name="comment">Checkout reason</param>
        /// <returns>OperationResult</returns>
        OperationResult<NdDocumentStat> Checkout(string id, bool addToRecent, int? version = null, string comment = null);

        /// <summary>
        /// Deletes the document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult DeleteDocument(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Purges the document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult PurgeDocument(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Deletes the document.
        /// </summary>
        /// <param name="replicaId">The replica ID.</param>
        /// <param name="id">The document ID.</param>
        /// <param name="isForceDelete">Forces the deletion.</param>
        /// <returns>OperationResult</returns>
        OperationResult DeleteDocument(string id, string replicaId, bool isForceDelete, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Deletes the specific version of document.
        /// </summary>
        /// <param name="id">The document ID.</param>  
        /// <param name="documentVersion">version of a document to be deleted.</param>
        /// <returns>OperationResult</returns>
        OperationResult DeleteDocumentVersion(string id, int documentVersion);

        /// <summary>
        /// Gets the list of versions of a document.
        /// </summary>
        /// <param name="id">The document ID</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting value</param>
        /// <returns>OperationResult of <see cref="NdVersionList"/></returns>
        OperationResult<NdVersionList> GetVersionsList(string id, CancellationToken token = default(CancellationToken), bool useLongName = false);

        /// <summary>
        /// Gets the list of links of a document.
        /// </summary>
        /// <param name="id">The document ID</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>OperationResult of array of strings</returns>
        OperationResult<string[]> GetLinksList(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets the security ACL settings of a version of a document.
        /// </summary>
        /// <param name="documentId">The document ID</param>
        /// <param name="versionNumber">The document version number.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult of array of strings</returns>
        OperationResult<string[]> GetVersionAcl(string documentId, int versionNumber, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Document retention feature deletes the documents from ZentaNor. This method restores the documents deleted with Document retention settings.
        /// </summary>
        /// <param name="documentId">The document id of the soft deleted document</param>
        /// <param name="versionNumber">The version number of the soft delete document</param>
        /// <param name="description">The description</param>
        /// <param name="versionName">The version name</param>
        /// <returns><see cref="OperationResult{NdDocumentStat}"/></returns>
        OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName = null);

        /// <summary>
        /// Downloads an attachment.
        /// </summary>
        /// <param name="documentId">The document ID.</param>
        /// <param name="attachmentId">The attachment ID.</param>
        /// <param name="attachmentStream">File stream to save the downloaded attachment info.</param>
        /// <returns>OperationResult</returns>
        OperationResult ReadAttachment(string documentId, string attachmentId, Stream attachmentStream);

        /// <summary>
        /// Creates and uploads new document version for a specified document.
        /// </summary>
        /// <param name="id">The document ID.</param>
        /// <param name="extension">Extension of new stored attached file.</param>
        /// <param name="description">The description.</param>
        /// <param name="isOfficial">Marks new attachment document official version.</param>
        /// <param name="addToRecent">Defines whether this document has to be marked as a recent document.</param>
        /// <param name="sourceVersion">Defines source version number.</param>
        /// <param name="checkOut">Checks out created versions</param>
        /// <param name="sourceFileName">The source file name.</param>
        /// <param name="sendProgress">if set to <c>true</c> [send progress].</param>
        /// <param name="contentServerSupported">if set to <c>true</c> [content server supported].</param>
        /// <param name="isSubVersion">if set to <c>true</c> [is sub version].</param>
        /// <param name="versionName">Name of the version.</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <returns>OperationResult</returns>
        OperationResult<NdDocumentStat> CreateAndUploadDocumentVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, int sourceVersion, bool checkOut, string sourceFileName, bool sendProgress, bool contentServerSupported = false, bool isSubVersion = false, string versionName = null, DateTime? modified = null, int indexingPriority = 110);

        /// <summary>
        /// Create a copy of existing document
        /// </summary>
        /// <remarks>Doesn't support in the current version.</remarks>
        /// <param name="filingContainer">The destination cabinet or folder id.</param>
        /// <param name="addToRecent">Defines whether this document has to be marked as a recent document.</param>
        /// <param name="documentId">The document id.</param>
        /// <param name="documentName">Name of a new document.</param>
        /// <param name="documentVersion">The document version.</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <returns>OperationResult of <see cref="NdDocumentStat"/></returns>
        OperationResult<NdDocumentStat> CreateDocumentCopy(string filingContainer, bool isCabinetDestination, bool addToRecent, string documentId, string documentName, int? documentVersion = null, int indexingPriority = 100);

        /// <summary>
        /// Renames the document
        /// </summary>
        /// <remarks>Since the document is attached to case, we can only update description and move lob to official version</remarks>
        /// <param name="id">The document id</param>
        /// <param name="newName">The document name</param>
        /// <returns><see cref="OperationResult{NdDocumentStat}"/></returns>
        OperationResult<NdDocumentStat> RenameDocument(string id, string newName);

        /// <summary>
        /// Registers a user's activity for opened document log activity.
        /// </summary>
        /// <param name="historyAction">Type of action</param>
        /// <param name="documentVersion">The document version.</param>
        /// <param name="documentId">The document's ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult RegisterDocumentOpenedLogAction(string documentId, string historyAction, int documentVersion);

        /// <summary>
        /// Registers a user's activity for print document log activity.
        /// </summary>
        /// <param name="historyAction">Type of action</param>
        /// <param name="documentVersion">The document version.</param>
        /// <param name="documentId">The document's ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult RegisterDocumentPrintLogAction(string documentId, string historyAction, int documentVersion);

        /// <summary>
        /// Registers a user's activity for copy document log activity.
        /// </summary>
        /// <param name="historyAction">Type of action</param>
        /// <param name="documentId">The document's ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult RegisterDocumentCopiedLogAction(string documentId, string historyAction);

        /// <summary>
        /// Registers a user's activity for document history activity.
        /// </summary>
        /// <param name="historyAction">Type of action</param>
        /// <param name="documentId">The document's ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult RegisterDocumentHistoryAction(string documentId, string historyAction);

        /// <summary>
        /// Registers a user's activity for document save as history activity.
        /// </summary>
        /// <param name="historyAction">Type of action</param>
        /// <param name="documentId">The ZentaNor' id.</param>
        /// <returns>OperationResult</returns>
        OperationResult RegisterDocumentSavedLogAction(string documentId, string historyAction);

        /// <summary>
        /// Get data of the grant access request infomation
        /// </summary>
        /// <param name="resourceId"> Represents document or cabinet id</param>
        OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Registers the email copy action.
        /// </summary>
        /// <param name="historyAction">Type of action</param>
        /// <param name="documentVersion">The document version.</param>
        /// <param name="documentId">The document's ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction);

        /// <summary>
        /// Registers the email link action.
        /// </summary>
        /// <param name="historyAction">Type of action</param>
        /// <param name="documentId">The document's ID.</param>
        /// <returns>OperationResult</returns>
        OperationResult RegisterDocumentEmailLinkAction(string documentId, string historyAction);

        /// <summary>
        /// Updates the document info.
        /// </summary>
        /// <remarks>Works for all document attributes (previously we could update documents with attached case only)</remarks>
        /// <param name="id">The document id</param>
        /// <param name="attributes">List of Document attributes</param>
        /// <param name="newName">The new name</param>
        /// <returns><see cref="NdDocumentStat"/></returns>
        OperationResult<NdDocumentStat> UpdateDocumentInfo(string id, IEnumerable<NdDocumentAttribute> attributes, string newName, bool? allowClosed = null);

        /// <summary>
        /// Gets Document Information Preview Text.
        /// </summary>
        /// <param name="request">Request to get preview url.</param>
        /// <returns><see cref="DocumentPreviewResponse"/></returns>
        OperationResult<DocumentPreviewResponse> GetPreviewUrl(DocumentPreviewRequest request, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Freezes or unfreezes a document's acl
        /// </summary>
        /// <param name="documentId">Document id</param>
        /// <param name="isFrozen">Is acl frozen state</param>
        /// <returns>OperationResult</returns>
        OperationResult FreezeUnfreezeDocumentAcl(string documentId, bool isFrozen);

        /// <summary>
        /// Links a documents
        /// </summary>
        /// <param name="documentId">The document id</param>
        /// <param name="documentsForLinking">The list of documents for linking</param>
        /// <returns>OperationResult</returns>
        OperationResult LinkDocuments(string documentId, IEnumerable<string> documentsForLinking);

        /// <summary>
        /// Put Document (Creation) Mod Information: create, update, close, export or extract document. Set indexingPriority higher than normal for bulk create, update, close, et al.
        /// </summary>
        /// <param name="documentId">Document id</param>
        /// <param name="data">Document information</param>
        /// <param name="indexingPriority">Priority 0-normal; &gt;0 high</param>
        /// <returns>OperationResult</returns>
        OperationResult PutCreModInfo(string documentId, NdDocumentInformation data, int? indexingPriority = null, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Retrieve a secured link for a document.
        /// </summary>
        /// <param name="documentId">The unique identifier of the document.</param>
        /// <param name="password">An optional password for the recipient to use for access.</param>
        /// <param name="expirationDate">An optional date at which the recipient's access should expire.</param>
        /// <param name="download">An optional flag that indicates whether the recipient may download the content.</param>
        /// <param name="version">An optional version number for the content to be returned.</param>
        /// <param name="lock">An optional flag that indicates whether the content should be locked.</param>
        /// <param name="notifyMe">An optional flag that indicates whether the content owner should be notified of content access events.</param>
        /// <returns>OperationResult of Secured URL for the document.</returns>
        OperationResult<SecuredLinkModel> GetSecuredLink(string documentId, string password = null, DateTime? expirationDate = null, bool? download = null, int? version = null, bool? @lock = null, bool? notifyMe = null);
    }
}

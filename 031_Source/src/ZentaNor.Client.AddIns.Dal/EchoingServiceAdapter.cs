/*
 * Forwards document, attachment, cabinet, profile, permission, locking and email operations to an
 * echoing service client, with each public method mapping to the client method of the same name.
 * Every method wraps its arguments in a lambda and passes it to CallService, or to
 * CallServiceAsync for the one asynchronous email method. Both helpers come from
 * EchoingServiceAdapterBase, which decides when and how the client is reached, and the lambda body
 * runs only when the base invokes it. This class declares no fields, so it adds no state of its
 * own and requires no call order. Value-returning methods return whatever CallService yields for
 * their lambda.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Factory;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Exceptions;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.NdSession;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Logging;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Serialization;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.COM.States;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contracts.Exceptions;
using ZentaNor.Decorators.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.DocumentPreview;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ObtainDocumentResult = ZentaNor.Client.Common.Contracts.Models.ObtainDocument.ObtainDocumentResult;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter
        : EchoingServiceAdapterBase
            , IEchoingServiceAdapter
            , IAreaAwareClass
    {
        #region Public Members

        /// <summary>
        /// The save model goes to the client with no null or content check here. The result's
        /// payload is typed as BaseAfterSaveCommand, so callers receive the base type and must
        /// inspect it for any more specific command.
        /// </summary>
        public OperationResult<BaseAfterSaveCommand> SaveContent(SaveModel model)
        {
            // The lambda captures model as a reference. Any change made to the object before
            // CallService invokes the lambda is what the client receives.
            return CallService(client => client.SaveContent(model));
        }

        /// <summary>
        /// Returns the client's pair as is: a string and a flag, in that order.
        /// </summary>
        public Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers)
        {
            // ToList runs inside the lambda, so a lazy sequence is enumerated only when
            // CallService invokes it, not when this method is entered. A null identifiers argument
            // makes ToList throw ArgumentNullException at that point. The client always receives a
            // fresh List copy, so later changes to the caller's collection do not reach it.
            return CallService(client => client.SearchDocumentsByIdentifiersUrl(identifiers.ToList()));
        }

        /// <summary>
        /// The optional parameters take their defaults at the caller's call site. A caller that
        /// passes only fileName and doUpload therefore sends true for raiseEvent and false or null
        /// for all the rest.
        /// </summary>
        public void ProcessDocumentClosure(string fileName,
                                           bool doUpload,
                                           bool raiseEvent = true,
                                           bool resetIndependentProcessLocker = false,
                                           bool forceDeleteFileAfterClosing = false,
                                           bool deleteIfUploadFailed = false,
                                           int? previousOfficialVersion = null,
                                           bool setOfficialOnUpload = false,
                                           bool tryToWaitForFileUnlockingOnUpload = false)
        {
            // Arguments are forwarded by position in declared order. Because six of them are
            // adjacent bools, reordering parameters on either side still compiles but silently
            // swaps meanings, so both signatures must change together.
            CallService(client => client.ProcessDocumentClosure(fileName, 
                                                                doUpload, 
                                                                raiseEvent,
                                                                resetIndependentProcessLocker, 
                                                                forceDeleteFileAfterClosing,
                                                                deleteIfUploadFailed, 
                                                                previousOfficialVersion,
                                                                setOfficialOnUpload, 
                                                                tryToWaitForFileUnlockingOnUpload));
        }

        /// <summary>
        /// The stamp location object is forwarded as received, with no check here.
        /// </summary>
        public void SaveConflictedStampLocation(string fullFileName, StampLocation conflictedStampLocation)
        {
            CallService(client => client.SaveConflictedStampLocation(fullFileName, conflictedStampLocation));
        }

        /// <summary>
        /// The attributes list is handed over as the same instance, not copied. The client sees the
        /// caller's list and any later changes made to it.
        /// </summary>
        public OperationResult<NdDirectoryMetadata> GetMetadata(string cabinet, List<NdDocumentAttribute> attributes)
        {
            return this.CallService(client => client.GetMetadata(cabinet, attributes));
        }

        /// <summary>
        /// Returns the client's bool directly. No OperationResult wrapper is involved, so there is
        /// no separate error payload.
        /// </summary>
        public bool IsFileExistsInDatabase(string fullFileName)
        {
            return this.CallService(client => client.IsFileExistsInDatabase(fullFileName));
        }

        /// <summary>
        /// This pairs with GetRecentProfileTemplate: a template saved here under a cabinetId is
        /// looked up there by the same id.
        /// </summary>
        public void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId)
        {
            this.CallService(client => client.SaveRecentProfileTemplate(profileTemplate, cabinetId));
        }

        public NdProfileTemplate GetRecentProfileTemplate(string cabinetId)
        {
            return this.CallService(client => client.GetRecentProfileTemplate(cabinetId));
        }

        /// <summary>
        /// The tick value is forwarded as a raw long, with no conversion, sign or range check in
        /// this method.
        /// </summary>
        public void UpdateWriteTimeTicks(string localFileName, long writeTicks)
        {
            CallService(client => client.UpdateWriteTimeTicks(localFileName, writeTicks));
        }

        /// <summary>
        /// Mirrors UpdateWriteTimeTicks for the accessed time, with the same unchecked long
        /// forwarding.
        /// </summary>
        public void UpdateAccessedTimeTicks(string localFileName, long accessedTicks)
        {
            CallService(client => client.UpdateAccessedTimeTicks(localFileName, accessedTicks));
        }

        public void OpenDocument(ObtainDocumentWorkerRequest request)
        {
            this.CallService(client => client.OpenDocument(request));
        }

        /// <summary>
        /// Batch form of OpenDocument. The whole list goes in one client call rather than one call
        /// per request, and an empty list is forwarded as is.
        /// </summary>
        public void OpenDocuments(List<ObtainDocumentWorkerRequest> requests)
        {
            this.CallService(client => client.OpenDocuments(requests));
        }

        /// <summary>
        /// Attachment requests are sent in one client call, like OpenDocuments, but to a separate
        /// client method.
        /// </summary>
        public void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests)
        {
            this.CallService(client => client.OpenReadOnlyAttachments(attachmentRequests));
        }

        public OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId)
        {
            return this.CallService(client => client.GetCabinetSettings(cabinetId));
        }

        public OperationResult<CabinetInfo> GetCabinetInfo(string id)
        {
            return this.CallService(client => client.GetCabinetInfo(id));
        }

        /// <summary>
        /// Returns the client's string directly, with no OperationResult wrapper to signal failure.
        /// </summary>
        public string CreateUniqueAttachmentByNameAndSource(CreateUniqueAttachmentRequest request)
        {
            return this.CallService(client => client.CreateUniqueAttachmentByNameAndSource(request));
        }

        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            return this.CallService(client => client.GetItemPermissions(itemInfo));
        }

        public void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType)
        {
            this.CallService(client => client.UpdateWorkspacesDefaultView(workspaceViewType));
        }

        public string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData)
        {
            return this.CallService(client => client.TryBuildWorkspaceNavigationPath(metaData));
        }

        public void SetDontShowStampConflictDialog(bool value)
        {
            this.CallService(client => client.SetDontShowStampConflictDialog(value));
        }

        public OperationResult SetDocumentProfile(string id, List<ProfileAttribute> attributes)
        {
            return this.CallService(client => client.SetDocumentProfile(id, attributes));
        }

        public void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName)
        {
            // Both file names are forwarded in the order original then copy, and that order must
            // match the client's parameters.
            this.CallService(client => client.TryRunProcessDocumentClosureForCopiedDocument(originalFileName,
                                                                                            copyFileName));
        }

        public string CreateZipArchive(List<string> files, string archiveName)
        {
            return this.CallService(client => client.CreateZipArchive(files, archiveName));
        }

        /// <summary>
        /// The original name is sent together with the new name, so the client receives both sides
        /// of the rename.
        /// </summary>
        public OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName)
        {
            return this.CallService(client => client.RenameDocument(id, originalDocumentName, newDocumentName));
        }

        public OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName)
        {
            return this.CallService(client => client.RenameContainer(itemInfo, originalName, newName));
        }

        /// <summary>
        /// The seven arguments are forwarded positionally. A null attachmentCreationDate passes
        /// through as null, because the nullable type is kept on both sides.
        /// </summary>
        public DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId,
                                                                           string attachmentName,
                                                                           string attachmentExtension,
                                                                           string description,
                                                                           string type,
                                                                           DateTime? attachmentCreationDate,
                                                                           EchoingFileState attachmentState)
        {
            return CallService(client => client.RegisterUniqueDocumentAttachment(documentId,
                                                                                 attachmentName,
                                                                                 attachmentExtension,
                                                                                 description,
                                                                                 type,
                                                                                 attachmentCreationDate,
                                                                                 attachmentState));
        }

        public void DeleteDocumentAttachment(string documentAttachmentPath)
        {
            CallService(client => client.DeleteDocumentAttachment(documentAttachmentPath));
        }

        public void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo)
        {
            CallService(client => client.UploadDocumentAttachment(documentAttachmentEchoInfo));
        }

        public DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath)
        {
            return CallService(client => client.ReadDocumentAttachment(documentAttachmentPath));
        }

        public void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState)
        {
            CallService(client => client.UpdateAttachmentState(documentAttachmentPath, attachmentState));
        }

        /// <summary>
        /// Unlike the DateTime? used when registering an attachment, the last-used date here is a
        /// raw long, forwarded unconverted.
        /// </summary>
        public void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate)
        {
            CallService(client => client.UpdateAttachmentLastUsedDate(documentAttachmentPath, attachmentLastUsedDate));
        }

        /// <summary>
        /// A null defaultBehavior is forwarded as null rather than being replaced with a value
        /// here.
        /// </summary>
        public void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior)
        {
            CallService(client => client.SetConflictDefaultBehavior(defaultBehavior));
        }

        public DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath)
        {
            return CallService(client => client.GetFreshDocumentEchoInfo(filePath));
        }

        /// <summary>
        /// The userId, localPath and state are sent in one call. The returned OperationResult
        /// carries the client's DocumentEchoInfo.
        /// </summary>
        public OperationResult<DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, EchoingFileState state)
        {
            return CallService(client => client.UpdateDocumentState(userId, localPath, state));
        }

        /// <summary>
        /// This is the only method that goes through CallServiceAsync. Every other method uses the
        /// synchronous CallService.
        /// </summary>
        public async Task CreateEmailWithDocumentsLinksAsync(List<DocumentLinkInfo> documentLinksInfo)
        {
            // The second argument to CallServiceAsync is always null here. ConfigureAwait(false)
            // lets the continuation run without returning to the captured synchronization context,
            // so the method does not depend on that context being free.
            await CallServiceAsync(client => client.CreateEmailWithDocumentsLinksAsync(documentLinksInfo), null).ConfigureAwait(false);
        }

        public void CreateEmailWithDocumentsAttachments(List<EmailDocumentAttachmentInfo> documentsInfo)
        {
            CallService(client => client.CreateEmailWithDocumentsAttachments(documentsInfo));
        }

        public void CreateEmailWithDownloadedDocument(string tempFilePath, DocumentEchoInfo echoInfo)
        {
            CallService(client => client.CreateEmailWithDownloadedDocument(tempFilePath, echoInfo));
        }

        public void CreateEmailWithDocumentsAttachmentsAndLinks(List<EmailDocumentAttachmentInfo> documentsInfo,
                                                                List<DocumentLinkInfo> documentLinksInfo)
        {
            // Attachments and links travel together in a single client call, unlike the separate
            // attachment-only and link-only methods above.
            CallService(client => client.CreateEmailWithDocumentsAttachmentsAndLinks(documentsInfo, documentLinksInfo));
        }

        public OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId)
        {
            return CallService(client => client.GetGrantAccessRequestInfo(resourceId, operationId));
        }

        public OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue)
        {
            // The cabinet id and both attribute values are forwarded in parent-then-child order.
            return CallService(client => client.GetWorkspaceGrantAccessRequestInfo(cabinetId, parentAttributeValue, childAttributeValue));
        }

        public void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState)
        {
            CallService(client => client.UpdateIndependentProcessLocker(fileName, independentProcessLockerState));
        }

        public OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType)
        {
            return CallService(client => client.GetItemInfo(id, storageItemType));
        }

        public OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber)
        {
            // The client method takes a third argument that this adapter always sets to false.
            // Callers of this method cannot choose the true path.
            return CallService(client => client.GetVersionInfo(documentId, versionNumber, false));
        }

        public OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType)
        {
            return CallService(client => client.GetStorageItemInfo(id, storageItemType));
        }

        public void ForceCloseAttachment(string fileName)
        {
            CallService(client => client.ForceCloseAttachment(fileName));
        }

        /// <summary>
        /// ExcludeFromCodeCoverage makes coverage tools skip this method and SetContainerInfo
        /// below.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public OperationResult SetDocumentInfo(string id,
                                                   List<ProfileAttribute> profile,
                                                   string name,
                                                   bool? allowClosed)
        {
            // The nullable allowClosed is passed through unchanged, so null, true and false each
            // reach the client as distinct values.
            return CallService(client => client.SetDocumentInfo(id, profile, name, allowClosed));
        }

        [ExcludeFromCodeCoverage]
        public OperationResult<NdDocumentInformation> SetContainerInfo(StorageItemInfo itemInfo,
                                                                       List<ProfileAttribute> profile,
                                                                       string name)
        {
            // The container variant takes a StorageItemInfo instead of a plain id. It returns
            // document information where SetDocumentInfo returns a plain OperationResult.
            return CallService(client => client.SetContainerInfo(itemInfo, profile, name));
        }

        public OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id,
                                                                   string version,
                                                                   ApiVersion apiVersion,
                                                                   string operationId)
        {
            // The version, API version and operation id are all forwarded untouched. Version stays
            // a string here, with no parsing.
            return CallService(client => client.GetDocumentPreviewUrl(id, version, apiVersion, operationId));
        }

        public OperationResult<UserInfo> GetUserInfoById(string userId)
        {
            return CallService(client => client.GetUserInfoById(userId));
        }

        public void RespondEmail(DocumentInfo email, EmailResponseType responseType)
        {
            CallService(client => client.RespondEmail(email, responseType));
        }

        public OperationResult Lock(string id, string comment)
        {
            // Lock and Unlock both go through the same client by id. Lock also sends the caller's
            // comment.
            return CallService(client => client.Lock(id, comment));
        }

        /// <summary>
        /// ObtainDocumentResult resolves through the file's using alias to the type in the
        /// ObtainDocument models namespace. This keeps the name unambiguous even when another
        /// imported namespace declares a type with the same name.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocument(StorageItemVersionInfo info, ObtainDocumentMode mode, ObtainProcessInitializedPlace obtainProcessInitializedPlace, bool isObtainingFormIndependentProcess)
        {
            return CallService(client => client.ObtainDocument(info, mode, obtainProcessInitializedPlace, isObtainingFormIndependentProcess));
        }

        public OperationResult Unlock(string id)
        {
            return CallService(client => client.Unlock(id));
        }

        public OperationResult<LockInfoModel> GetDocumentLockStatus(string documentId)
        {
            return CallService(client => client.GetDocumentLockStatus(documentId));
        }

        public OperationResult<string> GetDocumentCabinetId(string documentId)
        {
            return CallService(client => client.GetDocumentCabinetId(documentId));
        }

        public OperationResult<string> GetDocumentRepositoryId(string documentId)
        {
            return CallService(client => client.GetDocumentRepositoryId(documentId));
        }

        public NdDocumentEchoInfo GetNdDocumentInfo(string documentId)
        {
            return CallService(client => client.GetNdDocumentInfo(documentId));
        }

        public OperationResult<List<UserGroup>> GetCabinetUserGroups(string cabinetId)
        {
            return CallService(client => client.GetCabinetUserGroups(cabinetId));
        }

        public OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId)
        {
            return CallService(client => client.GetUserGroupMembers(userGroupId));
        }

        public OperationResult<List<UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId)
        {
            return CallService(client => client.GetCabinetDefaultUserGroups(cabinetId));
        }

        /// <summary>
        /// The default ACL is requested from the item's id, type, cabinet info and profile values
        /// together.
        /// </summary>
        public OperationResult<ItemPermissionsInfo> GetDefaultACL(string id, StorageItemType itemType, CabinetInfo cabinetInfo, IList<ProfileValue> profileAttributes)
        {
            // ToList copies the IList into a new List, because the client takes a List. The copy
            // is made when the lambda runs, and a null profileAttributes throws
            // ArgumentNullException at that point.
            return CallService(client => client.GetDefaultACL(id, itemType, cabinetInfo, profileAttributes.ToList()));
        }

        /// <summary>
        /// Returns the same aliased ObtainDocumentResult type as ObtainDocument, but for an
        /// attachment described by a StorageItemAttacmentInfo.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info)
        {
            return CallService(client => client.ObtainDocumentAttachment(info));
        }

        #endregion //  Public Members
    }
}

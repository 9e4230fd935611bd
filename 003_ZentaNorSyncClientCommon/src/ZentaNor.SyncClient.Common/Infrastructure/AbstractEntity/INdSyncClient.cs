/*
 * Declares the sync client's calls to the remote document service. These cover reading container,
 * workspace, cabinet, folder, filter and user information, and managing which containers and
 * documents are synchronized. They also cover fetching and confirming container trees and change
 * lists, and downloading, creating, versioning, renaming, deleting, checking out and checking in
 * documents. A last call posts batched commands. Most calls return an OperationResult, while the
 * file-based create and update calls return DocumentUploadResult. Several DTO types are aliased to
 * the Rest.Client.DTO namespace.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;
using System.Collections.Generic;
using System.Threading;
using NdContainerStatus = ZentaNor.Rest.Client.DTO.NdContainerStatus;
using NdContainerTreeItem = ZentaNor.Rest.Client.DTO.NdContainerTreeItem;
using NdRepositoryStatus = ZentaNor.Rest.Client.DTO.NdRepositoryStatus;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdSyncClient
    {
        /// <summary>
        /// The only member here that takes a document stat the caller already holds and returns a
        /// StorageItemInfo directly, with no OperationResult.
        /// </summary>
        StorageItemInfo CreateStorageItemInfo(NdDocumentStat documentStat);

        /// <summary>
        /// useLongName defaults to false; GetDocumentInfo takes the same optional flag.
        /// </summary>
        OperationResult<StorageItemInfo> GetContainerInfo(string envelopeId, bool useLongName = false);

        OperationResult<NdDocumentInformation> GetWorkspaceInfo(string envelopeId);

        OperationResult<NdUserInfo> GetUserInfo(string id);

        OperationResult<NdCabinetInfo[]> GetUserCabinets();

        OperationResult<NdList> GetCabinetFolders(string parentCabinetId);

        OperationResult<NdContentItemsListWithAttributes> GetCabinetCollaborationSpaces(string cabinetId);

        /// <summary>
        /// GetFilterContent takes the same foldersOnly and documentTypeFilter pair.
        /// </summary>
        OperationResult<NdList> GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter);

        OperationResult<NdList> GetUserRecentWorkspaces(string cabinetId);

        OperationResult<NdList> GetWorkspaceContent(string workspaceId);

        OperationResult<NdList> GetUserFavoriteWorkspaces(string cabinetId);

        OperationResult<NdList> GetFilterContent(string filterId, bool foldersOnly, string documentTypeFilter);

        OperationResult<ListViewResponse> GetContainerSummaryContainers(string containerId);

        /// <summary>
        /// Returns a plain List&lt;string&gt;, with no OperationResult wrapper around it.
        /// </summary>
        List<string> GetSynchronizedContainers();

        OperationResult AddContainerToSynchronization(string containerID);

        OperationResult RemoveContainerFromSynchronization(string containerID);

        /// <summary>
        /// documentsIds is a params array, so ids can be passed one by one;
        /// RemoveDocumentsFromContainerSyncList has the same shape.
        /// </summary>
        OperationResult<AlterSyncListResult> AddDocumentsToContainerSyncList(string containerId, params string[] documentsIds);

        OperationResult<AlterSyncListResult> RemoveDocumentsFromContainerSyncList(string containerId, params string[] documentsIds);

        OperationResult<NdContainerTreeItem[]> GetSynchronizedContainersTrees();

        OperationResult<NdContainerStatus[]> ConfirmContainerTree();

        OperationResult<NdContainerTreeItem> GetContainerTree(string containerId);

        OperationResult<string[]> GetContainerSynchronizedDocuments(string containerId);

        /// <summary>
        /// serverAddCount defaults to 0; ConfirmChangeList takes the same container id.
        /// </summary>
        OperationResult<NdChangeCommand[]> GetChangeList(string containerId, int serverAddCount = 0);

        OperationResult ConfirmChangeList(string containerID);

        /// <summary>
        /// Returns the content as an ITempFile, the same type that IMultipartDocumentUploadHelper
        /// takes for uploads.
        /// </summary>
        OperationResult<ITempFile> DownloadDocument(string id);

        OperationResult<NdList> GetUserRecentlyAccessedDocuments(string documentTypeFilter);

        OperationResult<NdList[]> GetUserHomePage(string documentTypeFilter);

        OperationResult<NdDocumentInformation> GetDocumentInfo(string id, bool useLongName = false);

        OperationResult<NdDocumentInformation> CreateFolder(string folderName, string directoryId, string cabinetId);

        /// <summary>
        /// This overload uploads from a local path with UTC creation and modification dates and a
        /// cabinet id, and can be cancelled. The overload below instead takes the content as a
        /// string, optional permissions, addToRecent defaulting to true and checkOut to false, and
        /// has no cancellation token.
        /// </summary>
        DocumentUploadResult<NdDocumentInformation> CreateDocument(
            string parentDirectoryId,
            string fileFullPath,
            System.DateTime fileCreatedDateUtc,
            System.DateTime fileModifiedDateUtc,
            bool addToRecent,
            string cabinetId,
            CancellationToken cancellationToken = default);

        OperationResult<NdDocumentInformation> CreateDocument(
            string parentDirectoryId,
            bool isCabinetDestination,
            string fileName,
            string data,
            System.Collections.Generic.ICollection<NdDocumentPermission> permissions = null,
            bool addToRecent = true,
            bool checkOut = false);

        /// <summary>
        /// A cabinet id travels with the file path here, as in the file-based CreateDocument,
        /// UpdateDocument and UpdateDocumentVersion.
        /// </summary>
        OperationResult<NdDocumentStat> CreateNewVersionOfDocument(string id, string fileFullPath, bool isOfficial, string cabinetId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes no file, only a version extension string with isOfficial and checkOut flags.
        /// </summary>
        OperationResult<NdDocumentStat> CreateDocumentVersionFromOfficialVersion(string id, string versionExtension, bool isOfficial, bool checkOut);

        /// <summary>
        /// RenameItem also needs isDocument, so a caller must know whether the item is a document
        /// for both calls.
        /// </summary>
        OperationResult DeleteItem(string id, bool isDocument, bool isForceDelete);

        OperationResult<NdDocumentStat> RenameItem(string id, string newName, bool isDocument);

        /// <summary>
        /// checkOutRequired is a CheckOutState value, and only a modified UTC date is passed,
        /// unlike the created and modified pair of the file-based CreateDocument.
        /// </summary>
        DocumentUploadResult<NdDocumentStat> UpdateDocument(
            string id,
            string fileFullPath,
            CheckOutState checkOutRequired,
            System.DateTime documentModifiedDateUtc,
            string cabinetId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Targets an explicit version number, like IMultipartDocumentUploadHelper.UploadVersion.
        /// </summary>
        DocumentUploadResult<NdDocumentStat> UpdateDocumentVersion(
            string id,
            int versionNumber,
            string fileFullPath,
            System.DateTime modifiedDateUtc,
            string cabinetId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the document stat and takes addToRecent, while Checkin returns only a bare
        /// OperationResult.
        /// </summary>
        OperationResult<NdDocumentStat> Checkout(string id, bool addToRecent);

        OperationResult Checkin(string id);

        OperationResult<NdRepositoryStatus[]> GetRepositoriesStatus();

        /// <summary>
        /// Only the container id and name are required; description, orderBy and select default to
        /// null and option to ContainerOptions.None.
        /// </summary>
        OperationResult<ListViewResponse> UpdateContainerInfo(
            string containerId,
            string name,
            string description = null,
            string orderBy = null,
            IList<OptionalAttributes> select = null,
            ContainerOptions option = ContainerOptions.None);

        /// <summary>
        /// Sends one CommandRequest and returns its CommandResponse inside an OperationResult.
        /// </summary>
        OperationResult<CommandResponse> PostCommands(CommandRequest сommandRequest);
    }
}

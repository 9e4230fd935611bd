using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Folder operations of the V1 contract. In GetFolderContent the cancellation token sits
    /// between skipToken and allResults. To request all results, name the argument, as in
    /// allResults: true, or pass both earlier optional values. GetFolderParents, SetFolderProfile,
    /// RenameFolder, both DeleteFolder overloads and the replica overload of CreateFolder take no
    /// cancellation token. The two CreateFolder overloads differ only in the fourth argument: an
    /// int? priority or a string replicaId. A literal null there converts to both, so the call is
    /// ambiguous and does not compile. Cast it, as in (int?)null, or name the parameter.
    /// DeleteFolder is chosen by its second argument. A bool selects the deleteContent overload. A
    /// string, including a literal null, selects the replicaId overload, which ignores the replica
    /// held in the request context. Both deletes take isForceDelete, which the summaries describe
    /// as irreversible once subfolders are removed.
    /// </summary>
    public interface IFolder
    {
        /// <summary>
        /// This method returns folder content with some additional info
        /// </summary>
        /// <param name="parentFolderId">folder id which content will be returned</param>
        /// <param name="foldersOnly">return only folder or only documents</param>
        /// <param name="documentTypeFilter">document type</param>
        /// <param name="profileAttributeIdsToLoad">collection of ids of profile attributes that will be in the response</param>
        /// <param name="skipToken">skipToken for pagination</param>
        /// <param name="allResults">return all results. Caution: the more results the longer the request will be executed</param>
        /// <returns>containers in the specified folder</returns>
        OperationResult<NdContentItemsListWithAttributes> GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter, List<int> profileAttributeIdsToLoad, string skipToken = null, System.Threading.CancellationToken token = default, bool allResults = false);
        /// <summary>
        /// Returns NdDocumentInformation for specified folder
        /// </summary>
        /// <param name="id">folder id</param>
        /// <param name="useLongName">use long names for attributes</param>
        /// <returns>NdDocumentInformation</returns>
        OperationResult<NdDocumentInformation> GetFolderInfo(string id, System.Threading.CancellationToken token = default, bool useLongName = false);
        /// <summary>
        /// Returns folder permission
        /// </summary>
        /// <param name="id">folder id</param>
        /// <returns>array of items that contains user permissions, returns null if bad id specified</returns>
        OperationResult<NdDocumentPermission[]> GetFolderPermissions(string id, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Returns parent containers from the specified folder
        /// </summary>
        /// <param name="id">container id</param>
        /// <param name="useLongName">use long names of attributes</param>
        /// <returns>array of parent containers</returns>
        OperationResult<NdDocumentParent[]> GetFolderParents(string id, bool useLongName = false);

        /// <summary>
        /// This method allows to move a document from one folder to another.
        /// *Deprecated* Use IDocument.UpdateDocument instead
        /// </summary>
        /// <param name="folderId">destination folder ID</param>
        /// <param name="documentId">document ID to be moved</param>
        /// <returns>operation result</returns>
        OperationResult FileDocumentToFolder(string folderId, string documentId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Creates new folder
        /// </summary>
        /// <param name="folderName">new folder name</param>        
        /// <param name="directoryId">directory id (for dos cabinet directoryNumber)</param>
        /// <param name="cabinetId">container cabinet identifier</param>
        /// <param name="indexingPriority">indexing priority</param>
        /// <returns>operation result with <see cref="NdDocumentInformation">created folder info</see></returns>
        OperationResult<NdDocumentInformation> CreateFolder(string folderName, string directoryId, string cabinetId, int? indexingPriority = null, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Creates new folder
        /// </summary>
        /// <param name="folderName">new folder name</param>        
        /// <param name="directoryId">directory id (for dos cabinet directoryNumber)</param>
        /// <param name="cabinetId">container cabinet identifier</param>
        /// <param name="replicaId">identifier of replica which stored in IRequestContext</param>
        /// <returns>operation result with <see cref="NdDocumentInformation">created folder info</see></returns>
        OperationResult<NdDocumentInformation> CreateFolder(string folderName, string directoryId, string cabinetId, string replicaId);
        /// <summary>
        /// This method sets folder profile
        /// </summary>
        /// <param name="id">folder id</param>
        /// <param name="profile">collection of DocumentAttribute that contain profile</param>
        OperationResult SetFolderProfile(string id, IEnumerable<NdDocumentAttribute> profile);
        /// <summary>
        /// this method renames a folder
        /// </summary>
        /// <param name="id">folder id</param>
        /// <param name="newName">folder new name, should be valid</param>
        /// <returns>folder stats with StatusCode OK if successfull</returns>
        OperationResult<NdDocumentStat> RenameFolder(string id, string newName);
        /// <summary>
        /// deletes folder
        /// </summary>
        /// <param name="id">folder id </param>
        /// <param name="deleteContent">force folder delete with all subfolders and documents</param>
        /// <param name="isForceDelete">should be true to delete all the subfolders and cannot be reverted</param>
        /// <returns>operation result</returns>
        OperationResult DeleteFolder(string id, bool deleteContent, bool isForceDelete);
        /// <summary>
        /// deletes folder with the replicaId. IRequestContext.ReplicaId will be ignored.
        /// The action cannot be reverted.
        /// </summary>
        /// <param name="id">folder id that should be deleted</param>
        /// <param name="replicaId">identifier of replica which stored in IRequestContext</param>
        /// <param name="isForceDelete">should be true to delete all the subfolders and cannot be reverted</param>
        /// <returns>operation result</returns>
        OperationResult DeleteFolder(string id, string replicaId, bool isForceDelete);
    }
}

using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    public interface IWorkspace
    {
        /// <summary>
        /// Returns workspace content
        /// </summary>
        /// <returns>NdList</returns>
        OperationResult<NdList> GetWorkspaceContent(string workspaceId, bool useLongName = false, string containerTypeFilter = null, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Returns array of documents and folders in the specified workspace
        /// </summary>
        /// <param name="workspaceId">workspace id</param>
        /// <param name="documentTypeFilter">document extensions to filter out</param>
        /// <param name="skipToken">skipToken for pagination</param>
        /// <param name="profileAttributeIdsToLoad">profile attributes to be included in resul</param>
        /// <returns>array of workspace contents</returns>
        OperationResult<NdContentItemsListWithAttributes> GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, string skipToken, List<int> profileAttributeIdsToLoad, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Returns workspace permissions
        /// </summary>
        /// <param name="workspaceId">workspace id</param>
        /// <returns>array of workspace permissions</returns>
        OperationResult<NdDocumentPermission[]> GetWorkspacePermissions(string workspaceId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Sets workspace acl
        /// if action "Remove", then only user id is used
        /// </summary>
        /// <param name="workspaceId">workspace id</param>
        /// <param name="acl">collection of Workspace's Acl</param>
        /// <returns>response with no content</returns>
        OperationResult SetWorkspaceAcl(string workspaceId, IEnumerable<NdDocumentPermission> acl);
        /// <summary>
        /// Gets workspace info by container id
        /// </summary>
        /// <param name="workspaceId">workspace id</param>
        /// <param name="useLongName">use long names or not</param>
        /// <returns>NdDocumentInformation</returns>
        OperationResult<NdDocumentInformation> GetWorkspaceInfo(string workspaceId, System.Threading.CancellationToken token = default, bool useLongName = false);
        /// <summary>
        /// Gets workspace info by parent workspace attribute.
        /// </summary>
        /// <param name="cabinetId">cabinet id</param>
        /// <param name="parentAttributeValue">value of the parent indexed attribute</param>
        /// <param name="childAttributeValue">value of the child indexed attribute</param>        
        /// <returns>NdDocumentInformation object created with data from the server</returns>
        OperationResult<NdDocumentInformation> GetWorkspaceInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null, System.Threading.CancellationToken token = default, bool useLongName = false);
        /// <summary>
        /// Adds workspace to users favorites.  If the workspace is successfully added to favorites, an operation result with no content will be returned.
        /// </summary>
        /// <param name="workspaceId">workspace id</param>
        /// <returns>NdDocumentInformation</returns>
        OperationResult<NdDocumentInformation> AddWorkspaceToFavorites(string workspaceId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Adds workspace to users favorites.  If the workspace is successfully added to favorites, an operation result with no content will be returned.
        /// </summary>        
        /// <param name="cabinetId">cabinet id</param>
        /// <param name="parentAttributeValue">value of parent indexed attribute</param>
        /// <param name="childAttributeValue">value of the child indexed attribute</param>
        /// <returns>NdDocumentInformation</returns>
        OperationResult<NdDocumentInformation> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Adds workspace to users recent queue
        /// </summary>
        /// <param name="workspaceId">workspace id</param>
        /// <returns>NdDocumentInformation</returns>
        OperationResult<NdDocumentInformation> AddWorkspaceToRecent(string workspaceId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Adds workspace to users recent queue
        /// </summary>
        /// <param name="cabinetId">cabinet this</param>
        /// <param name="parentAttributeValue">value of the parent indexed attribute</param>
        /// <param name="childAttributeValue">value of the child indexed attribute</param>
        /// <returns>NdDocumentInformation</returns>
        OperationResult<NdDocumentInformation> AddWorkspaceToRecent(string cabinetId, string parentAttributeValue, string childAttributeValue = null, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Deletes workspace
        /// </summary>
        /// <param name="workspaceId">workspace id</param>
        /// <returns>operation result</returns>
        OperationResult DeleteWorkspace(string workspaceId);
        /// <summary>
        /// uploads document to workspace
        /// </summary>
        /// <param name="workspaceId">id of the workspace'</param>
        /// <param name="documentId">id of the document to add to the workspace</param>
        /// <returns>operation result</returns>
        OperationResult FileDocumentToWorkspace(string workspaceId, string documentId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// gets description of workspace
        /// </summary>
        /// <param name="cabinetId">cabinet id</param>
        /// <param name="parentAttributeValue">variable to find the workspace</param>
        /// <param name="childAttributeValue">variable for complex workspace</param>
        /// <returns>workspace information</returns>
        OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId,
            string parentAttributeValue,
            string childAttributeValue, System.Threading.CancellationToken token = default);
    }
}

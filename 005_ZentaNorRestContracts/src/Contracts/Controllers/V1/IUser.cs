using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System.Collections.Generic;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// V1 user-centred reads. This interface shares its name with the V2 IUser, so files importing
    /// both namespaces must qualify it. GetUserGroups returns only group ids as strings, not group
    /// details.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// Returns the content of the user home page
        /// </summary>
        /// <returns>Array of content lists of the user home page</returns>
        OperationResult<NdContentItemsListWithAttributes[]> GetUserHomePage(string documentTypeFilter, bool bypassCache, List<int> profileAttributeIdsToLoad = null);

        /// <summary>
        /// The four recent-document calls share one parameter order: filter, attribute ids,
        /// bypassCache, token. GetUserHomePage puts bypassCache before the attribute ids and makes
        /// the ids optional.
        /// </summary>
        OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyAccessedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, bool bypassCache, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Same parameters as GetUserRecentlyAccessedDocuments; only the kind of recent activity
        /// differs.
        /// </summary>
        OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyOpenedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, bool bypassCache, System.Threading.CancellationToken token = default);

        /// <summary>
        /// bypassCache has no default here and must always be supplied.
        /// </summary>
        OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyEditedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, bool bypassCache, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Parameters match the three recent-document calls above.
        /// </summary>
        OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyAddedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, bool bypassCache, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Return a collection of groups for current user
        /// </summary>
        /// <remarks>In API 1.0, this only returns a list of group ids and not the full details</remarks>
        /// <returns>OperationResult with collection of user groups</returns>
        OperationResult<string[]> GetUserGroups(System.Threading.CancellationToken token = default);

        /// <summary>
        /// Returns information about user's recent workspaces
        /// </summary>
        /// <param name="cabinetId">cabinet ID</param>
        /// <returns>Operation result with NdList</returns>
        OperationResult<NdList> GetUserRecentWorkspaces(string cabinetId, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Returns information about user's favorite workspaces
        /// </summary>
        /// <param name="cabinetId">cabinet ID</param>
        /// <returns>Operation result with NdList</returns>
        OperationResult<NdList> GetUserFavoriteWorkspaces(string cabinetId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Returns info about user
        /// </summary>
        /// <param name="userId">user id</param>
        /// <returns>NdUserInfo</returns>
        OperationResult<NdUserInfo> GetUserInfo(string userId);
        /// <summary>
        /// Registers recent location for user. if successfull, response with no content will be returned.
        /// </summary>
        /// <param name="userId">user id</param>
        /// <param name="recentLocationId">location id</param>
        OperationResult RegisterRecentLocation(string userId, string recentLocationId);
        /// <summary>
        /// Returns information about user cabinets
        /// </summary>
        /// <returns>Array of NDCabinetInfo objects specified user</returns>
        OperationResult<NdCabinetInfo[]> GetUserCabinets();
    }
}

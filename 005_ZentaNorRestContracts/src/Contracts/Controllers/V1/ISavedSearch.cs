using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Saved search reads in V1. In GetSavedSearchContent, skipToken is required and comes before
    /// profileAttributeIdsToLoad. GetFolderContent uses the opposite order, so arguments copied
    /// positionally from a folder call will not compile here.
    /// </summary>
    public interface ISavedSearch
    {
        /// <summary>
        /// This method returns an array of NdDocumentList with list of containers in the Saved Search
        /// </summary>
        /// <param name="searchId">Saved Search ID</param>
        /// <param name="foldersOnly">folders only filter</param>
        /// <param name="documentTypeFilter">document type filter</param>
        /// <param name="skipToken">skip token for paging</param>
        /// <param name="profileAttributeIdsToLoad">collection of ids which will be loaded</param>
        /// <returns>list of containers with additional info like profileAttributes and downloadUrl</returns>
        OperationResult<NdContentItemsListWithAttributes> GetSavedSearchContent(string searchId, bool foldersOnly, string documentTypeFilter, string skipToken, List<int> profileAttributeIdsToLoad, System.Threading.CancellationToken token = default);
        /// <summary>
        /// method returns information about saved search
        /// </summary>
        /// <param name="id">savedSearchId</param>
        /// <returns>NdDocumentInformation</returns>
        OperationResult<NdDocumentInformation> GetSavedSearchInfo(string id, System.Threading.CancellationToken token = default);
    }
}

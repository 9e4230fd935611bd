using System.Collections.Generic;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Find services.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Gets the content of an existing filter as a collection of folders, smart document lists, and repositories.
        /// </summary>
        /// <param name="filterId">The Filter ID</param>
        /// <param name="foldersOnly">Defines whether only folders should be provided or the whole content.</param>
        /// <param name="documentTypeFilter">The aggregation of "xml" binary flag of inclusions and "json" - array of exclusions or single "all" to get all (can be used to specify Message only)</param>
        /// <param name="skipToken"><see cref="PresentationResult"/></param>
        /// <param name="profileAttributeIdsToLoad">Attribute id to load</param>
        /// <param name="token">Cancelation token</param>
        /// <param name="allResults">The boolean flag which to return all folders at once or as per given limit</param>
        /// <returns>OperationResult of <see cref="NdContentItemsListWithAttributes"/></returns>
        OperationResult<NdContentItemsListWithAttributes> GetFilterContent(string filterId, bool foldersOnly, string documentTypeFilter, string skipToken, List<int> profileAttributeIdsToLoad, CancellationToken token = default(CancellationToken), bool allResults = false);

        /// <summary>
        /// Gets the permission list of a filter.
        /// </summary>
        /// <param name="id">The ID of filter.</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>OperationResult of <see cref="NdDocumentPermission"/></returns>
        OperationResult<NdDocumentPermission[]> GetFilterPermissions(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets the information of an existing filter.
        /// </summary>
        /// <param name="id">The filter id</param>
        /// <param name="token">The token</param>
        /// <param name="useLongName">Indicates whether to use LongValueName (text) in resulting attribute values</param>
        /// <returns>OperationResult of <see cref="NdDocumentInformation"/></returns>
        OperationResult<NdDocumentInformation> GetFilterInfo(string id, CancellationToken token = default(CancellationToken), bool useLongName = false);

        /// <summary>
        /// File the document in the specified filter
        /// </summary>
        /// <param name="filterId">The filter id</param>
        /// <param name="documentId">The document id</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>OperationResult of <see cref="OperationResult"/></returns>
        OperationResult FileDocumentToFilter(string filterId, string documentId, CancellationToken token = default(CancellationToken));
    }
}

using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// Uses the same SearchRequest and response types as IContainer.Search; shares its name with
    /// the V1 ISearch.
    /// </summary>
    public interface ISearch
    {
        /// <summary>
        /// Executes a search query and returns the results by the specified parameters as a list
        /// </summary>
        /// <param name="request"><see cref="SearchRequest"/></param>
        OperationResult<SearchListViewResponse> ExecuteSearch(SearchRequest request, System.Threading.CancellationToken token = default);
    }
}

using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.V1.Controllers.Helpers
{
    public interface IExecutionHelper
    {
        /// <summary>
        /// Executes a request for the content of a container. The API answers with the custom list when profile
        /// attributes are selected, else with the standard list.
        /// </summary>
        OperationResult<NdContentItemsListWithAttributes> ExecuteContainerContentRequest(IRequest<NdContentItemsListWithAttributes> request,
            bool withProfileAttributes, HttpClient client, CancellationToken token = default);

        /// <summary>
        /// Executes a request for the lists of the home page, each answered like the content of a container.
        /// </summary>
        OperationResult<NdContentItemsListWithAttributes[]> ExecuteContainerContentRequest(IRequest<NdContentItemsListWithAttributes[]> request,
            bool withProfileAttributes, HttpClient client, CancellationToken token = default);
    }
}

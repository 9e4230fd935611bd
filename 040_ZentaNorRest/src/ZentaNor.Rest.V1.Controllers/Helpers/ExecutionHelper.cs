/*
 * Runs container-content requests so that callers always receive NdContentItemsListWithAttributes.
 * When profile attributes are asked for, the request executes as its own result type. Otherwise
 * the answer is read as NdList and wrapped in the attributes type, so one result shape covers both
 * cases.
 */
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.V1.Controllers.Helpers
{
    public class ExecutionHelper : IExecutionHelper
    {
        public OperationResult<NdContentItemsListWithAttributes> ExecuteContainerContentRequest(IRequest<NdContentItemsListWithAttributes> request,
            bool withProfileAttributes, HttpClient client, CancellationToken token = default)
        {
            // In the false branch the body is read as NdList and the converter wraps it; a null
            // list stays null rather than becoming an empty wrapper.
            return withProfileAttributes
                ? request.Execute(client, token)
                : request.Execute<NdList>(client, (list, cancellationToken) => list == null ? null : new NdContentItemsListWithAttributes(list), token);
        }

        public OperationResult<NdContentItemsListWithAttributes[]> ExecuteContainerContentRequest(IRequest<NdContentItemsListWithAttributes[]> request,
            bool withProfileAttributes, HttpClient client, CancellationToken token = default)
        {
            // Makes the same choice for an array of lists: each NdList is wrapped in turn, order
            // is kept, and a null array stays null.
            return withProfileAttributes
                ? request.Execute(client, token)
                : request.Execute<NdList[]>(client, (lists, cancellationToken) => lists?.Select(list => new NdContentItemsListWithAttributes(list)).ToArray(), token);
        }
    }
}

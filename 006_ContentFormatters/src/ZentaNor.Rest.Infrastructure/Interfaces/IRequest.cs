using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    /// <summary>
    /// Built by IRequestBuilder.Build; TResult is what a successful answer is turned into.
    /// </summary>
    public interface IRequest<TResult>
    {
        /// <summary>Sends the request and turns the answer into <typeparamref name="TResult"/>.</summary>
        OperationResult<TResult> Execute(HttpClient client, CancellationToken token = default);

        /// <summary>Sends the request, reads the answer as <typeparamref name="TResponse"/> and converts it.</summary>
        OperationResult<TResult> Execute<TResponse>(HttpClient client, Func<TResponse, CancellationToken, TResult> convert, CancellationToken token = default);

        /// <summary>Sends the request and copies the content of the answer into <paramref name="destination"/>.</summary>
        OperationResult ExecuteToStream(HttpClient client, Stream destination, CancellationToken token = default);
    }
}

using System.Net.Http;
using ZentaNor.Contexts.Interfaces;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    /// <summary>Ambient context that changes the clients of the REST engine (host, user agent, progress tracking).</summary>
    public interface IRestApiContext : IContext
    {
        /// <summary>Sets the context's data on <paramref name="client"/>; returns the key of the clients it changes.</summary>
        string UpdateClient(HttpClient client);

        /// <summary>
        /// The progress tracking of this context, for the requests sent under it.
        /// </summary>
        IProgressTracker GetProgressTracker();

        string GetChangesId();
    }
}

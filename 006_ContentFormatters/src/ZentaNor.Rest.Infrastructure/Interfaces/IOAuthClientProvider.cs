using System.Net.Http;
using System.Net.Http.Headers;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    /// <summary>
    /// Gives clients for the OAuth calls, each carrying the authorization header of its own call.
    /// </summary>
    public interface IOAuthClientProvider
    {
        /// <summary>Client that signs its requests with <paramref name="authenticationHeader"/>.</summary>
        /// <param name="host">Host to call; the current host when null.</param>
        HttpClient GetClient(AuthenticationHeaderValue authenticationHeader, string host);
    }
}

using System.Collections.Generic;
using System.Net.Http;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    /// <summary>
    /// Returned clients are cached and shared, so callers must not dispose them or change their
    /// default headers.
    /// </summary>
    public interface IClientProvider
    {
        /// <summary>Client of the current host, signed with the saved access token.</summary>
        /// <param name="hostPrefix">Prefix of the host name (e.g. for the ndThread host); the API prefix when null.</param>
        HttpClient GetDefaultClient(string hostPrefix = null);

        /// <summary>Client of the current host whose requests also pass through <paramref name="handlers"/> (e.g. progress tracking).</summary>
        HttpClient GetClient(IList<DelegatingHandler> handlers);
    }
}

/*
 * Builds a new HttpClient for each OAuth call, pointed at the given host or the configured API
 * address, with the given Authorization header as its default. The message handlers under these
 * clients are cached per proxy configuration and shared by every client built here. The clients
 * are created so that disposing them leaves the shared handler alive for the next call.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using ZentaNor.Rest.Client.Helpers;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.Providers;

namespace ZentaNor.Rest.Infrastructure
{
    /// <summary>Clients for the OAuth calls, each signed with the header the call gives (Basic or Bearer).</summary>
    public class OAuthClientProvider : IOAuthClientProvider
    {
        private readonly IClientData clientData;
        /// <summary>
        /// Keyed by the hash of the proxy settings, 0 when there are none, so all calls with the
        /// same proxy configuration reuse one handler pipeline.
        /// </summary>
        private readonly ConcurrentDictionary<int, HttpMessageHandler> handlers = new ConcurrentDictionary<int, HttpMessageHandler>();

        public OAuthClientProvider(IClientData clientData)
        {
            this.clientData = clientData;
        }

        public HttpClient GetClient(AuthenticationHeaderValue authenticationHeader, string host)
        {
            // A null or empty host falls back to the configured API address; any other host is
            // turned into that host's API address.
            var baseAddress = string.IsNullOrEmpty(host) ? clientData.ApiUri : NdApiUrlFormatHelper.GetApiUriForHost(host);
            // No extra delegating handlers are passed, so the pipeline is only the base handler,
            // wrapped by the content server handler when that is enabled.
            var handler = handlers.GetOrAdd(clientData.ProxySettings?.GetHashCode() ?? 0, _ => HttpClientCreator.CreateHandler(clientData, null));
            // disposeHandler is false because the handler belongs to the cache and is shared with
            // other clients.
            var client = HttpClientCreator.CreateClient(clientData, baseAddress, handler, false);
            client.DefaultRequestHeaders.Authorization = authenticationHeader;
            return client;
        }
    }
}

/*
 * Builds and caches HttpClients for REST calls. GetDefaultClient caches one client per base
 * address, proxy settings and context change id; GetClient caches one per handler list instance.
 * Both put an AuthorizationHandler first, which calls GetAuthorizationHeader on every request;
 * that method refreshes an expiring access token under a per-client-id lock before reading the
 * saved token.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using ZentaNor.Contexts.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Infrastructure.DelegatingHandlers;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.Providers;

namespace ZentaNor.Rest.Infrastructure
{
    /// <summary>
    /// Clients of the current host, signed with the saved access token of the current client id;
    /// an access token that expired is renewed with the refresh token before the request goes out.
    /// </summary>
    public class ClientProvider : IClientProvider
    {
        private const string BearerScheme = "Bearer";

        private readonly IClientData clientData;
        private readonly IOAuth oAuth;
        private readonly IOAuthLocker oAuthLocker;
        private readonly IContextManager<IRestApiContext> contextManager;
        /// <summary>
        /// Entries are never removed: new proxy settings or a new context change id give a new key
        /// and a new client, and the old one stays here.
        /// </summary>
        private readonly ConcurrentDictionary<string, HttpClient> clients = new ConcurrentDictionary<string, HttpClient>();
        /// <summary>
        /// Keyed by the list object's identity, not its contents; two lists holding the same
        /// handlers get two clients, and an entry goes away once its list is collected.
        /// </summary>
        private readonly ConditionalWeakTable<IList<DelegatingHandler>, HttpClient> handlerClients = new ConditionalWeakTable<IList<DelegatingHandler>, HttpClient>();

        public ClientProvider(IClientData clientData, IOAuth oAuth, IOAuthLocker oAuthLocker, IContextManager<IRestApiContext> contextManager)
        {
            this.clientData = clientData;
            this.oAuth = oAuth;
            this.oAuthLocker = oAuthLocker;
            this.contextManager = contextManager;
        }

        public HttpClient GetDefaultClient(string hostPrefix = null)
        {
            // With no context manager the context is null and the last key segment is empty.
            var context = contextManager?.CaptureContext();
            var baseAddress = GetBaseAddress(hostPrefix);
            var key = $"{baseAddress}|{clientData.ProxySettings?.GetHashCode()}|{context?.GetChangesId()}";

            return clients.GetOrAdd(key, _ =>
            {
                // The authorization handler comes first, so the header is set before the progress
                // handlers see the request.
                var handlers = new List<DelegatingHandler> { new AuthorizationHandler(GetAuthorizationHeader) };
                var progressHandlers = context?.GetProgressTracker()?.GetHandlers(null, 0);
                if (progressHandlers != null)
                {
                    handlers.AddRange(progressHandlers);
                }

                var client = HttpClientCreator.Create(clientData, baseAddress, handlers);
                // The context is told about the client only when it is created, not on later cache
                // hits.
                context?.UpdateClient(client);
                return client;
            });
        }

        public HttpClient GetClient(IList<DelegatingHandler> handlers)
        {
            return handlerClients.GetValue(handlers, list => HttpClientCreator.Create(
                clientData,
                GetBaseAddress(null),
                new DelegatingHandler[] { new AuthorizationHandler(GetAuthorizationHeader) }.Concat(list)));
        }

        private Uri GetBaseAddress(string hostPrefix)
        {
            var apiUri = clientData.ApiUri;
            // With a prefix such as "ndthread." the host becomes prefix plus HostName; UriBuilder
            // with scheme and host only gives the root path and the scheme's default port,
            // dropping ApiUri's path.
            return string.IsNullOrEmpty(hostPrefix)
                ? apiUri
                : new UriBuilder(apiUri.Scheme, hostPrefix + clientData.HostName).Uri;
        }

        private AuthenticationHeaderValue GetAuthorizationHeader()
        {
            var clientId = clientData.GetClientId();
            try
            {
                // The check outside the lock spares a lock on every request; the check inside
                // skips the refresh when another thread finished it while this one waited.
                if (clientData.ShouldUpdateAccessToken(clientId))
                {
                    oAuthLocker.ExecuteLocked(clientId, () =>
                    {
                        if (!clientData.ShouldUpdateAccessToken(clientId))
                        {
                            return;
                        }

                        var tokens = oAuth.ObtainTokensByRefreshToken(
                            clientData.GetSavedRefreshToken(clientId), clientId, clientData.GetClientSecret(clientId));
                        // A failed refresh saves nothing, so the previously saved access token is
                        // used below.
                        if (tokens.IsSuccessful)
                        {
                            clientData.SaveTokens(tokens.Result, clientId);
                        }
                    });
                }

                var accessToken = clientData.GetSavedAccessToken(clientId);
                // An empty token gives a null header, and the request goes out without
                // Authorization.
                return string.IsNullOrEmpty(accessToken) ? null : new AuthenticationHeaderValue(BearerScheme, accessToken);
            }
            catch (Exception exception)
            {
                // Any exception from the refresh or the token reads is handed to the client data,
                // and the request is sent without a header.
                clientData.HandleTokenExceptions(exception, clientId);
                return null;
            }
        }
    }
}

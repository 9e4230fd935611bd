/*
 * Supplies host, proxy, user agent and token storage to the REST engine.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Rest.Infrastructure.Proxy;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    /// <summary>What the REST engine needs to know of the client program: host, tokens, proxy, user agent.</summary>
    public interface IClientData
    {
        IEnumerable<IWebResponseHandler> WebResponseHandlers { get; set; }

        string HostName { get; }

        Uri ApiUri { get; }

        bool IsRestTracingEnabled { get; }

        bool IsContentServerEnabled { get; }

        ProxySettings ProxySettings { get; }

        string GetUserAgentString();

        string GetClientId();

        string GetClientSecret(string clientId);

        /// <summary>
        /// ClientProvider passes the client id as the key of these token calls.
        /// </summary>
        void SaveTokens(NdRefreshTokenResponse accessTokens, string key);

        string GetSavedRefreshToken(string key);

        string GetSavedAccessToken(string key);

        /// <summary>
        /// Asked before every request, and again under the lock before a refresh.
        /// </summary>
        bool ShouldUpdateAccessToken(string key);

        /// <summary>
        /// Receives any exception from the token refresh or reads; the request then goes out
        /// without a header.
        /// </summary>
        void HandleTokenExceptions(Exception exception, string clientId);
    }
}

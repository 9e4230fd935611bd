/*
 * Supplies the REST client with host and per-call data: host name and API address, proxy settings,
 * tracing and content-server switches, user agent, client credentials and token storage.
 * Credentials are taken first from a ClientContext stored in the logical call context under
 * "3dPartyClientId", and otherwise from the current host settings. This lets code running in that
 * call flow override the settings. Token reads and writes go to the authentication storage under
 * the caller's key, and token failures either trigger a logout message or are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Rest.Infrastructure.Helpers;
using ZentaNor.Rest.Infrastructure.Proxy;
using ZentaNor.Rest.Client.Helpers;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using ClientContext = ZentaNor.Client.Common.Contracts.Infrastructure.ClientContext;

namespace ZentaNor.Client.BusinessLogic.Rest
{
    public class ClientData : IClientData
    {
        private readonly IEventStream eventStream;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IUserAgentProvider userAgentProvider;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEnvironmentHelper environmentHelper; 

        public ClientData(
            IEventStream eventStream,
            IAuthenticationStorageAdapter authenticationStorageAdapter, 
            IHostSettingsProvider hostSettingsProvider,
            IUserAgentProvider userAgentProvider, 
            IExceptionLogger exceptionLogger, 
            IEnumerable<IWebResponseHandler> webResponseHandlers, 
            IEnvironmentHelper environmentHelper)
        {
            this.eventStream = eventStream;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.hostSettingsProvider = hostSettingsProvider;
            this.userAgentProvider = userAgentProvider;
            this.exceptionLogger = exceptionLogger;
            this.environmentHelper = environmentHelper;
            // ToArray enumerates the injected handlers once and keeps that array.
            WebResponseHandlers = webResponseHandlers.ToArray();
        }

        public IEnumerable<IWebResponseHandler> WebResponseHandlers { get; set; }
        /// <summary>
        /// HostName, ApiUri and ProxySettings query the settings provider on every read, so a host
        /// change shows up on the next access.
        /// </summary>
        public string HostName => hostSettingsProvider.GetCurrentSettings().Name;
        public Uri ApiUri => NdApiUrlFormatHelper.GetApiUriForHost(HostName);
        public bool IsRestTracingEnabled => environmentHelper.IsRestTracingEnabled;
        public bool IsContentServerEnabled => environmentHelper.IsContentServerEnabled;
        
        public ProxySettings ProxySettings => 
            ProxyHelper.ConvertProxySettings(hostSettingsProvider.ProxySettings);

        public string GetUserAgentString()
        {
            return userAgentProvider.GetUserAgentString(true);
        }

        public string GetClientId()
        {
            // A null result from the call-context lookup falls back to the ClientId of the current
            // host settings.
            var clientId = ((ClientContext)CallContext.LogicalGetData("3dPartyClientId")).NullCheck((ClientContext x) => x.ClientId) ??
                           hostSettingsProvider.GetCurrentSettings().ClientId;
            return clientId;
        }

        public string GetClientSecret(string clientId)
        {
            var clientContext = (ClientContext)CallContext.LogicalGetData("3dPartyClientId");
            // A secret is returned only for the client id it belongs to, checking the call-context
            // client first and then the settings client; any other id yields null.
            if (clientContext != null && clientContext.ClientId.Equals(clientId))
            {
                return clientContext.ClientSecret;
            }

            var settings = hostSettingsProvider.GetCurrentSettings();
            return settings.ClientId.Equals(clientId) ? settings.ClientSecret : null;
        }

        public void SaveTokens(NdRefreshTokenResponse accessTokens, string key)
        {
            authenticationStorageAdapter.SaveTokens(accessTokens, key);
        }

        public string GetSavedRefreshToken(string key)
        {
            return authenticationStorageAdapter.GetRefreshToken(key);
        }

        public string GetSavedAccessToken(string key)
        {
            return authenticationStorageAdapter.GetAccessToken(key);
        }

        public bool ShouldUpdateAccessToken(string key)
        {
            // Both conditions must hold: the stored access token has expired, and a non-blank
            // refresh token is available. An expired token with no refresh token gives false.
            return authenticationStorageAdapter.GetAccessTokenExpirationDate(key) < DateTime.Now
                && !string.IsNullOrWhiteSpace(authenticationStorageAdapter.RetrieveRefreshToken(key));
        }

        public void HandleTokenExceptions(Exception exception, string clientId)
        {
            // A CryptographicException produces a LogoutMessage for that client id instead of
            // being logged; every other exception is only logged.
            if (exception is System.Security.Cryptography.CryptographicException)
            {
                eventStream.Push(new LogoutMessage { ClientId = clientId });
            }
            else
            {
                exceptionLogger.Log(exception);
            }
        }
    }
}

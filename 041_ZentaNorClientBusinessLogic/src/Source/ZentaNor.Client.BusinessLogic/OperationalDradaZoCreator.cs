/*
 * Hands out an authenticated IOperationalDradaZo client for the client context stored in the
 * logical call context. CreateDradaZo first refreshes the access token with the stored refresh
 * token if it has expired. It then returns a cached client and builds a new one only when the
 * combined hash of token, host name and proxy settings changes. GetActualTokens always refreshes
 * and reports the stored tokens. A CryptographicException during a refresh pushes a logout message
 * for the client. Token refresh and client caching each run under their own lock.
 */
using System;
using System.Reactive;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.Common.Models.Messages.NotificationArea;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Exceptions;

namespace ZentaNor.Client.BusinessLogic
{
    public class OperationalDradaZoCreator : IOperationalDradaZoCreator
    {
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IEventStream globalEvents;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IUnityContainer unityContainer;
        /// <summary>
        /// The cached client; its upload progress event is forwarded to the global event stream
        /// while it is cached.
        /// </summary>
        private IOperationalDradaZo dradaZo;
        /// <summary>
        /// XOR of the hashes of the token, host name and proxy settings that built dradaZo; it is 0
        /// until the first client is created.
        /// </summary>
        private volatile int connectionSettingsHash;
        private readonly object createDradaZoLock = new object();
        private readonly object syncLock = new object();

        public OperationalDradaZoCreator(IHostSettingsProvider hostSettingsProvider, 
            IAuthenticationStorageAdapter authenticationStorageAdapter, IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IUnityContainer unityContainer)
        {
            this.hostSettingsProvider = hostSettingsProvider;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.globalEvents = globalEvents;
            this.exceptionLogger = exceptionLogger;
            this.unityContainer = unityContainer;
            connectionSettingsHash = 0;
        }

        public OperationResult<IOperationalDradaZo> CreateDradaZo()
        {
            // The context travels in the logical call context, so it follows the caller's flow and
            // may be null. When it is null, ObtainAccessToken takes the client id and secret from
            // the host settings.
            var context = (ClientContext)CallContext.LogicalGetData("3dPartyClientId");
            var clientId = context.NullCheck(x => x.ClientId);
            var hostSettings = hostSettingsProvider.GetCurrentSettings();
            var proxySettings = ProxyHelper.ConvertProxySettings(hostSettingsProvider.ProxySettings);            

            // Concurrent callers refresh an expired token only once: after a successful save,
            // later callers see the new expiration date and skip the refresh.
            lock (createDradaZoLock)
            {
                if (authenticationStorageAdapter.GetAccessTokenExpirationDate(clientId) < DateTime.Now)
                {                    
                    var operationResult = ObtainNewAccessToken(clientId, hostSettings, proxySettings, context);
                    if (!operationResult.IsSuccessful)
                    {
                        // Any failure other than a documents service access failure is reported as
                        // a network connection failure.
                        return new OperationResult<IOperationalDradaZo>
                        {
                            Status = operationResult.Status == OperationStatus.DocumentsServiceAccessFailure ? OperationStatus.DocumentsServiceAccessFailure : OperationStatus.NetworkConnectionFailure
                        };
                    }
                }
            }

            // read AccessToken after updating
            var accessToken = authenticationStorageAdapter.GetAccessToken(clientId);
            // The token is read again outside the lock, so it is whatever was stored last, and a
            // changed token leads GetConnectionDradaZo to build a new client.
            return GetConnectionDradaZo(accessToken, hostSettings, proxySettings).ToOperationResult();
        }

        public ActualTokensInfo GetActualTokens()
        {
            var context = (ClientContext) CallContext.LogicalGetData("3dPartyClientId");
            var clientId = context.NullCheck(x => x.ClientId);
            var hostSettings = hostSettingsProvider.GetCurrentSettings();
            var proxySettings = ProxyHelper.ConvertProxySettings(hostSettingsProvider.ProxySettings);            

            // Unlike CreateDradaZo, this always refreshes and ignores the result. If the refresh
            // fails, the stored tokens read below are the old ones.
            lock (createDradaZoLock)
            {
                ObtainNewAccessToken(clientId, hostSettings, proxySettings, context);
                return new ActualTokensInfo
                {
                    AccessToken = authenticationStorageAdapter.GetAccessToken(clientId),
                    RefreshToken = authenticationStorageAdapter.GetRefreshToken(clientId),
                    ExpirationDate = authenticationStorageAdapter.GetAccessTokenExpirationDate(clientId)
                };
            }
        }

        /// <summary>
        /// Exchanges the stored refresh token for new tokens and saves them on success. The client
        /// used for this is built with the refresh token and is never cached.
        /// </summary>
        private OperationResult ObtainNewAccessToken(string clientId, Common.Models.HostInfo hostSettings, 
            ProxySettings proxySettings, ClientContext clientContext)
        {
            try
            {
                var refreshToken = authenticationStorageAdapter.GetRefreshToken(clientId);
                var client = CreateOperationalDradaZo(refreshToken, hostSettings, proxySettings);
                var result = ObtainAccessToken(client, clientContext, refreshToken, hostSettings);
                if (result.IsSuccessful)
                {
                    authenticationStorageAdapter.SaveTokens(result.Result, clientId);
                }
                return result;                 
            }
            catch (CryptographicException)
            {                
                // A cryptographic failure logs the client out instead of logging the error. Every
                // caught exception ends in a NetworkConnectionFailure result.
                globalEvents.Push(new LogoutMessage { ClientId = clientId });
            }
            catch (NdException ex)
            {
                exceptionLogger.Log(ex);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }
            return new OperationResult { Status = OperationStatus.NetworkConnectionFailure };
        }

        private IOperationalDradaZo CreateOperationalDradaZo(string accessToken, Common.Models.HostInfo hostInfo, ProxySettings proxySettings)
        {
            // Each call resolves a client from the container and initializes it with the given
            // token, host name and proxy settings.
            var client = unityContainer.Resolve<IOperationalDradaZo>();
            client.Initialize(accessToken, hostInfo.Name, proxySettings, EnvironmentHelper.IsRestTracingEnabled, CookieContainer.Current, "renviDex client");
            return client;
        }
        
        private OperationResult<NdRefreshTokenResponse> ObtainAccessToken(IOperationalDradaZo client, ClientContext context, string refreshToken, Common.Models.HostInfo hostSettings)
        {
            // Client credentials come from the call context when it is present, otherwise from the
            // host settings.
            var clientId = context == null ? hostSettings.ClientId : context.ClientId;
            var clientSecret = context == null ? hostSettings.ClientSecret : context.ClientSecret;
            return client.ObtainTokensByRefreshToken(refreshToken, clientId, clientSecret);
        }

        private IOperationalDradaZo GetConnectionDradaZo(string accessToken, Common.Models.HostInfo hostSettings, ProxySettings proxySettings)
        {
            // A null token counts as 0. The XOR gives a cheap change test, and the result is
            // compared with connectionSettingsHash under syncLock.
            var accessHashCode = (accessToken == null ? 0 : accessToken.GetHashCode()) ^ 
                                 hostSettings.Name.GetHashCode() ^ 
                                 proxySettings.GetHashCode();
            lock (syncLock)
            {
                // A new client is built when the settings hash differs or no client exists yet.
                // The old client's handler is detached first so it stops pushing progress
                // messages.
                if ((accessHashCode != connectionSettingsHash) || (dradaZo == null))
                {
                    dradaZo.NullCheck(client => client.UploadProgressChanged -= DradaZoUploadProgressChanged);
                    dradaZo = CreateOperationalDradaZo(accessToken, hostSettings, proxySettings);
                    connectionSettingsHash = accessHashCode;
                    dradaZo.UploadProgressChanged += DradaZoUploadProgressChanged;
                }
                return dradaZo;
            }
        }

        void DradaZoUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // Each progress event is pushed as a message carrying the envelope id, version number
            // and percentage.
            globalEvents.Push(new VersionUploadProgressNotificationMessage(e.EnvelopeId, e.VersionNumber, e.ProgressPercentage));
        }
    }
}

/*
 * When an intercepted call returns Unauthenticated, trades the stored refresh token for new tokens
 * and repeats the call once. The ManualResetEventSlim acts as a gate: every call waits on it
 * first, one call resets it and refreshes, and concurrent callers that also see Unauthenticated
 * wait for it and retry once without refreshing. ObtainTokensByRefreshTokenSafe picks the client
 * id and secret from the logical call context, falling back to host settings. It saves the new
 * tokens on success, and any exception is logged and counts as failure.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using Microsoft.Practices.Unity.InterceptionExtension;

    using System;
    using System.Threading;

    using Interfaces;

    using Rest.Client;
    using Rest.Client.DTO;
    using Microsoft.Practices.Unity;
    using Helpers;
    using Common.Helpers;
    using ZentaNor.Decorators.Extensions;

    public class RefreshTokenHandler : ICallHandler, IDisposable
    {
        private readonly ManualResetEventSlim locker;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IUnityContainer container;

        public RefreshTokenHandler(IAuthenticationStorageAdapter authenticationStorageAdapter, IHostSettingsProvider hostSettingsProvider, IExceptionLogger exceptionLogger, IUnityContainer container)
        {
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.hostSettingsProvider = hostSettingsProvider;
            this.exceptionLogger = exceptionLogger;
            this.container = container;
            locker = new ManualResetEventSlim(true);
        }

        private bool ObtainTokensByRefreshTokenSafe()
        {
            try
            {
                // The "3dPartyClientId" logical call-context slot may hold a ClientContext. When
                // it is absent, a null client id is used for token storage and host settings
                // supply the id and secret.
                var clientContext = (ClientContext)System.Runtime.Remoting.Messaging.CallContext.LogicalGetData("3dPartyClientId");
                var refreshToken = authenticationStorageAdapter.GetRefreshToken(clientContext?.ClientId);
                // Returns false with no network call when no refresh token is stored.
                if (string.IsNullOrEmpty(refreshToken))
                {
                    return false;
                }

                var hostInfo = hostSettingsProvider.GetCurrentSettings();
                var proxySettings = ProxyHelper.ConvertProxySettings(hostSettingsProvider.ProxySettings);

                // A client is resolved from the container for each refresh and initialized with
                // the host name, proxy, tracing flag and shared cookie container before the token
                // request.
                var dradaZo = container.Resolve<IOperationalDradaZo>();

                dradaZo.Initialize(null, hostInfo.Name, proxySettings, EnvironmentHelper.IsRestTracingEnabled, CookieContainer.Current, "renviDex client");
                OperationResult<NdRefreshTokenResponse> result = dradaZo.ObtainTokensByRefreshToken(refreshToken, clientContext?.ClientId ?? hostInfo.ClientId, clientContext?.ClientSecret ?? hostInfo.ClientSecret);
                if (result.IsSuccessful)
                {
                    authenticationStorageAdapter.SaveTokens(result.Result, clientContext?.ClientId);
                    return true;
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }

            return false;
        }

        public void Dispose()
        {
            locker?.Dispose();
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var getNextInvoke = getNext();
            locker.Wait();
            var message = getNextInvoke(input, getNext); 

            if (message.Exception == null)
            {
                // Assumes every intercepted method returns an OperationResult.
                var operationResult = (OperationResult)message.ReturnValue;
                if (operationResult.Status == OperationStatus.Unauthenticated)
                {
                    if (locker.ResetIfSet())
                    {
                        try
                        {
                            // If the refresh fails, the original Unauthenticated result is
                            // returned unchanged.
                            if (ObtainTokensByRefreshTokenSafe())
                            {
                                message = getNextInvoke(input, getNext);
                            }
                        } 
                        finally
                        {
                            // Runs even when the refresh or the repeated call throws, so waiting
                            // calls are always released.
                            locker.Set();
                        }
                    }
                    else
                    {
                        // Another call is refreshing: wait for it, then repeat once with whatever
                        // tokens it saved.
                        locker.Wait();
                        message = getNextInvoke(input, getNext);
                    }
                }
            }

            return message;
        }

        public int Order { get; set; }
    }
}

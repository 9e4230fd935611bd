/*
 * Lets intercepted calls recover from an expired access token. When a call's OperationResult
 * reports InvalidToken, one caller refreshes the tokens with the stored refresh token and repeats
 * its call; other callers wait on a shared event and then repeat theirs. The event starts
 * signalled, is reset during a refresh and is set again afterwards. Every call waits on the event
 * before running, so new calls pause while tokens are being replaced.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using JetBrains.Annotations;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Decorators.Extensions;
using ClientContext = ZentaNor.Client.Common.Contracts.Infrastructure.ClientContext;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class RefreshTokenHandler : ICallHandler, IDisposable
    {
        /// <summary>
        /// Signalled when no refresh is running; it is created set, so the first calls pass
        /// straight through.
        /// </summary>
        private readonly ManualResetEventSlim locker;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IClientData clientData;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IOAuth oAuth;
        private readonly IOAuthLocker oAuthLocker;


        public RefreshTokenHandler([NotNull] IAuthenticationStorageAdapter authenticationStorageAdapter,
            [NotNull] IClientData clientData,
            [NotNull] IExceptionLogger exceptionLogger,
            [NotNull] IOAuth oAuth,
            [NotNull] IOAuthLocker oAuthLocker)
        {
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.clientData = clientData;
            this.exceptionLogger = exceptionLogger;
            this.oAuth = oAuth;
            this.oAuthLocker = oAuthLocker;
            locker = new ManualResetEventSlim(true);
        }

        private bool ObtainTokensByRefreshTokenSafe()
        {
            try
            {
                // A client context stored in the logical call context overrides the app's own
                // client id and secret. A value of another type makes the cast throw, which the
                // outer catch turns into false.
                var clientContext = (ClientContext)CallContext.LogicalGetData("3dPartyClientId");
                
                var clientId = clientContext?.ClientId ?? clientData.GetClientId();

                // The token read, revoke, refresh and save all run inside
                // oAuthLocker.ExecuteLocked for this client id, and its return value becomes the
                // result.
                return oAuthLocker.ExecuteLocked( 
                    clientId, 
                    () =>
                    {
                        var accessToken = authenticationStorageAdapter.GetAccessToken(clientId);
                        var refreshToken = authenticationStorageAdapter.GetRefreshToken(clientId);

                        if (string.IsNullOrEmpty(refreshToken))
                        {
                            //user can login only through Browser Authentication,
                            //as we do not store username/password anywhere
                            return false;
                        }

                        try
                        {
                            // Revoking the old access token is best effort: a failure is logged
                            // and the refresh goes on.
                            oAuth.RevokeToken(accessToken, accessToken, ZentaNor.Rest.Contracts.Enums.TokenTypeHint.AccessToken);
                        }
                        catch (Exception exception)
                        {
                            exceptionLogger.Log(exception, true, false);
                        }

                        var result = oAuth.ObtainTokensByRefreshToken(
                            refreshToken,
                            clientId,
                            clientContext?.ClientSecret ?? clientData.GetClientSecret(clientId));

                        if (result.IsSuccessful)
                        {
                            authenticationStorageAdapter.SaveTokens(result.Result, clientId);
                            return true;
                        }

                        // A failed refresh saves null for this client, and returning false leaves
                        // the caller with its original InvalidToken result.
                        authenticationStorageAdapter.SaveTokens(null, clientId);
                        return false;
                    });
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception, true, false);
                return false;
            }
        }

        public void Dispose()
        {
            locker?.Dispose();
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var resultWrapper = getNext();
            locker.Wait();
            var result = resultWrapper(input, getNext);
            if (result.Exception == null &&
                ((OperationResult)result.ReturnValue).Status == OperationStatus.InvalidToken)
            {
                // When ResetIfSet returns true, this call does the refresh. The finally sets the
                // event even if the repeated call throws, so waiting callers are released.
                if (locker.ResetIfSet())
                {
                    try
                    {
                        if (ObtainTokensByRefreshTokenSafe())
                        {
                            // The call is repeated only when new tokens were saved; otherwise the
                            // InvalidToken result is returned.
                            result = resultWrapper(input, getNext);
                        }
                    }
                    finally
                    {
                        locker.Set();
                    }
                }
                else
                {
                    // Another caller is refreshing, so this call waits for it to finish and then
                    // repeats, whether or not that refresh succeeded.
                    locker.Wait();
                    result = resultWrapper(input, getNext);
                }
            }

            return result;
        }

        public int Order { get; set; }
    }
}

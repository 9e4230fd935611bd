/*
 * Retry policy that reacts to an Unauthorized OperationResult on a call's first attempt by
 * refreshing tokens once and asking for a retry. A ManualResetEventSlim acts as a gate: the caller
 * that resets it performs the refresh, while concurrent callers block until it is set again and
 * then retry without refreshing. The refresh runs under the per-client lock from oAuthLocker. It
 * revokes the stored access token, exchanges the stored refresh token for new tokens and saves the
 * outcome.
 */
using System;
using System.Threading;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Extensions;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using System.Runtime.Remoting.Messaging;


namespace ZentaNor.Decorators
{
    public class RefreshTokenDecorator : IRefreshTokenDecorator
    {
        private readonly ManualResetEventSlim locker;

        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IClientData clientData;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IOAuth oAuth;
        private readonly IOAuthLocker oAuthLocker;

        public RefreshTokenDecorator(
            IAuthenticationStorageAdapter authenticationStorageAdapter,
            IClientData clientData,
            IExceptionLogger exceptionLogger,
            IOAuth oAuth,
            IOAuthLocker oAuthLocker)
        {
            locker = new ManualResetEventSlim(true);
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.clientData = clientData;
            this.exceptionLogger = exceptionLogger;
            this.oAuth = oAuth;
            this.oAuthLocker = oAuthLocker;
        }

        public bool ShouldRetry(CallInformation callInfo, RetryContext retryContext)
        {
            // Counting before the test means only the first call can return true: the count goes
            // from 0 to 1 and passes, and the next call reaches 2 and stops.
            retryContext.RetryCount++;
            if (retryContext.Exception == null && retryContext.RetryCount <= 1)
            {
                // ExecutionResult must be an OperationResult or null; any other type makes this
                // cast throw.
                var operationResult = ((OperationResult)retryContext.ExecutionResult);
                if (operationResult?.Status == OperationStatus.Unauthorized)
                {
                    // True only for the caller that found the gate open and closed it.
                    if (locker.ResetIfSet())
                    {
                        try
                        {
                            if (ObtainTokensByRefreshTokenSafe())
                            {
                                return true;
                            }
                        }
                        finally
                        {
                            // Reopens the gate whether the refresh succeeded, failed or threw,
                            // which releases the waiting callers.
                            locker.Set();
                        }
                    }
                    else
                    {
                        // Waiters retry once the gate opens, whatever the refresh result was.
                        locker.Wait();
                        return true;
                    }
                }
            }
            return false;
        }

        private bool ObtainTokensByRefreshTokenSafe()
        {
            string clientId;
            ClientContext clientContext;
            try
            {
                // When a ClientContext is stored in the logical call context under this key, its
                // non-null client id and secret are used instead of the clientData defaults.
                clientContext = (ClientContext)CallContext.LogicalGetData("3dPartyClientId");
                clientId = clientContext?.ClientId ?? clientData.GetClientId();

                return oAuthLocker.ExecuteLocked(clientId,
                    () =>
                    {
                        var accessToken = authenticationStorageAdapter.GetAccessToken(clientId);
                        var refreshToken = authenticationStorageAdapter.GetRefreshToken(clientId);
                        // Without a refresh token, nothing is revoked and the refresh reports
                        // failure.
                        if (string.IsNullOrEmpty(refreshToken))
                        {
                            return false;
                        }

                        try
                        {
                            oAuth.RevokeToken(accessToken, accessToken, TokenTypeHint.access_token);
                        }
                        catch (Exception firstRevokeEx)
                        {
                            // A failed revoke is only logged; the refresh still goes ahead.
                            exceptionLogger.Log(firstRevokeEx);
                        }

                        var operationResult = oAuth.ObtainTokensByRefreshToken(refreshToken, clientId, clientContext?.ClientSecret ?? clientData.GetClientSecret(clientId));
                        if (operationResult.IsSuccessful)
                        {
                            authenticationStorageAdapter.SaveTokens(operationResult.Result, clientId);
                            return true;
                        }

                        // On a failed exchange, null is saved for this client in place of the
                        // tokens.
                        authenticationStorageAdapter.SaveTokens(null, clientId);
                        return false;
                    });
            }
            catch (Exception exception)
            {
                // Any exception, including a call-context value of the wrong type, is logged and
                // reported as a failed refresh.
                exceptionLogger.Log(exception);
            }
            return false;
        }

        public void Dispose()
        {
            if (locker != null)
            {
                locker.Dispose();
            }
        }

    }
}

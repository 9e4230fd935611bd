/*
 * Wraps a proxied client call: if the call answers Unauthenticated and the client has a
 * credentials id other than 0, the interceptor gets a new token for those credentials from
 * IAccessTokenProvider, sets it on the client and runs the call once more. A second
 * Unauthenticated answer goes back to the caller as is. If getting the token throws, the error is
 * logged and rethrown, so the caller sees that exception instead of the failed result.
 */
using System;
using Castle.DynamicProxy;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interception
{
    /// <summary>
    /// When a REST call answers that the client is not signed in, takes a new access token for the client's credentials
    /// and calls again once.
    /// </summary>
    public class UnauthenticatedErrorInterceptor : IInterceptor
    {
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly ILoggerProvider loggerProvider;

        public UnauthenticatedErrorInterceptor(IAccessTokenProvider accessTokenProvider, ILoggerProvider loggerProvider)
        {
            this.accessTokenProvider = accessTokenProvider;
            this.loggerProvider = loggerProvider;
        }

        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();

            // The cast comes before the result check, so every intercepted target must be an
            // IOperationalDradaZoAdapter, even when the call succeeds.
            var client = (IOperationalDradaZoAdapter)invocation.InvocationTarget;
            if (!(invocation.ReturnValue is OperationResult result) || result.Status != OperationStatus.Unauthenticated || client.CredentialsId == 0)
            {
                return;
            }

            string accessToken;
            try
            {
                accessToken = accessTokenProvider.RefreshAccessToken(client.CredentialsId, client.AccessToken);
            }
            catch (Exception e)
            {
                loggerProvider.Jobs.Error(e, Resource.UnauthenticatedErrorInterceptorRefreshAccessTokenFatalErrorMessage);
                throw;
            }

            // The token has to be set before Proceed so that the repeated call carries it.
            client.SetAuthorization(accessToken);
            invocation.Proceed();
        }
    }
}

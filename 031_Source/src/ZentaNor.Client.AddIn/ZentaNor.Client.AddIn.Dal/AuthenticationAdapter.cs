/*
 * Routes authentication requests to an echoing-service client. Each supported member passes a
 * lambda to the base class's CallServiceWithResult or CallService, which supplies the client; the
 * lambda calls the matching service operation with the method's arguments unchanged. Members with
 * no service counterpart throw NotSupportedException, and SuppressLoginDueTime is fixed to null.
 * The Aspect attribute attaches IRestartHostDecorator; its expressions exclude constructors,
 * static constructors, property accessors and methods returning System.Void.
 */
using System;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using DecoratorAddin.Attributes;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

#pragma warning disable CS0618
#pragma warning disable SA1636
namespace ZentaNor.Client.AddIn.Dal
{
    #region Class: AuthenticationAdapter

    /// <summary>
    /// Implementation of <see cref="IAuthenticationAdapter"/>
    /// </summary>
    [Aspect(AspectPriority = 1, Decorators = new[]
    {
        typeof(IRestartHostDecorator)
    }, MethodNameExpression = "! exactIgnoreCase:.ctor && ! exactIgnoreCase:.cctor && ! regex:^(get_|set_).+$"
        , ReturnTypesExpression = "! exactIgnoreCase:System.Void")]
    public class AuthenticationAdapter : EchoingServiceAdapterBase, IAuthenticationAdapter
    {
        #region Methods: Public

        // Passes the environment helper straight to the base class; the adapter keeps no state of
        // its own.
        public AuthenticationAdapter(IEnvironmentHelper environmentHelper)
            : base(environmentHelper)
        {
        }

        /// <inheritdoc/>
        public DateTime? SuppressLoginDueTime
        {
            get
            {
                // Always null, so callers never see a suppression time from this adapter.
                return null;
            }

            set
            {
                // Assigning a value always throws, so callers must not try to set a suppression
                // time through this adapter.
                throw new NotSupportedException();
            }
        }

        /// <inheritdoc/>
        public AuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null)
        {
            // Both arguments default to null and are forwarded as given; the service decides what
            // nulls mean.
            return CallServiceWithResult(c => c.GetAuthenticationConfiguration(clientId, clientSecret));
        }

        /// <inheritdoc/>
        public bool SaveAccessToken(Uri redirectUri)
        {
            return CallServiceWithResult(c => c.ProcessSaveAccessToken(redirectUri));
        }

        /// <inheritdoc/>
        public bool SaveAccessToken(PkceAuthorizationData authorizationData)
        {
            // Same result shape as the Uri overload, but the service operation is the PKCE variant
            // that takes the authorization data.
            return CallServiceWithResult(c => c.ProcessSavePkceAccessToken(authorizationData));
        }

        /// <inheritdoc/>
        public void SaveAccessToken(Uri redirectUri, string clientId, string clientSecret)
        {
            // Void overload, so it uses CallService and the caller gets no success flag back,
            // unlike the bool-returning overloads above.
            CallService(c => c.ProcessSaveAccessTokenFor3dParty(redirectUri, clientId, clientSecret));
        }

        /// <inheritdoc/>
        public void SaveAccessToken(NdRefreshTokenResponse ndTokens, string clientId, string clientSecret)
        {
            // Stores tokens the caller already holds instead of taking a redirect URI; like the
            // previous overload, it returns nothing.
            CallService(c => c.ProcessSaveTokenFor3dParty(ndTokens, clientId, clientSecret));
        }

        /// <inheritdoc/>
        public string GetAuthenticatedUserName()
        {
            return CallServiceWithResult(client => client.GetAuthenticatedUserName());
        }

        /// <inheritdoc/>
        public bool IsAuthenticationEnabled()
        {
            return CallServiceWithResult(client => client.IsAuthenticationEnabled());
        }

        /// <inheritdoc/>
        public void DisableAuthentication()
        {
            CallService(client => client.DisableAuthentication());
        }

        /// <inheritdoc/>
        public bool IsClientAuthenticated(string clientId)
        {
            // Not available through this adapter; every call throws, whatever clientId is passed.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public UserInfo GetAuthenticatedUserInfo()
        {
            return CallServiceWithResult(client => client.GetAuthenticatedUserInfo());
        }

        /// <inheritdoc/>
        public string GetAccessToken(string key)
        {
            // Per-key token reads, including the refresh token and expiry lookups below, are not
            // offered here and always throw.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public string GetRefreshToken(string key)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public DateTime GetAccessTokenExpirationDate(string key)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret)
        {
            // Asks the service to resolve user info from the redirect URI and client credentials.
            return CallServiceWithResult(c => c.GetUserInfo(redirectUri, clientId, clientSecret));
        }

        /// <inheritdoc/>
        public NdUserInfo GetUserInfo(string accessToken)
        {
            // Overload that passes an existing access token to GetUserInfoByToken, which is a
            // different operation from the one used above.
            return CallServiceWithResult(c => c.GetUserInfoByToken(accessToken));
        }

        /// <inheritdoc/>
        public void RemoveAccessTokens(string clientId)
        {
            // Removing, refreshing and revoking tokens through this adapter always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public bool TryObtainTokenByRefreshToken(string clientId, string clientSecret)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public bool TryRevokeAccessAndRefreshToken(string clientId, string clientSecret, string host)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public bool Authenticate(Uri redirectUri)
        {
            // Returns the service's success flag for authentication from a redirect URI.
            return CallServiceWithResult(client => client.Authenticate(redirectUri));
        }

        /// <inheritdoc/>
        public bool Authenticate(PkceAuthorizationData authorizationData)
        {
            // PKCE counterpart of the overload above, mapped to AuthenticateWithPkce.
            return CallServiceWithResult(client => client.AuthenticateWithPkce(authorizationData));
        }

        /// <inheritdoc/>
        public NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret)
        {
            // Unlike Authenticate, this returns the token response itself rather than a flag, so
            // the caller can, for example, pass it on to SaveAccessToken with the same client
            // credentials.
            return CallServiceWithResult(client => client.ObtainAccessToken(authorizationData, clientId, clientSecret));
        }

        #endregion Methods: Public
    }

    #endregion Class: AuthenticationAdapter
}

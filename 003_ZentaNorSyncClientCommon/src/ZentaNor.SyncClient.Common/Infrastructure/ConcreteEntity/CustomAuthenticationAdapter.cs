/*
 * Signs the user in and out for the sync client. ICustomOAuthUtilities exchanges codes and refresh
 * tokens with the server, looks up who a token belongs to and revokes tokens.
 * IAuthenticationStorageAdapter keeps the tokens under a client id, and IUserAdapter holds the
 * current user. All token writes except RemoveAccessTokens run inside oAuthLocker.ExecuteLocked,
 * keyed by the client id they write to. The host settings provider supplies that id for the
 * overloads that take none.
 */
using System;
using System.Security.Cryptography;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    /// <summary>
    /// ndSync's sign-in: one signed-in user per machine account, tokens and user record kept by the
    /// protected storage (the storage ignores the key), no echoing service behind it (the full client's
    /// adapter starts and stops one; ndSync has none).
    /// </summary>
    public class CustomAuthenticationAdapter : ICustomAuthenticationAdapter
    {
        private readonly ICustomOAuthUtilities utilities;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IOAuthLocker oAuthLocker;
        private readonly IExceptionLogger exceptionLogger;

        public CustomAuthenticationAdapter(
            ICustomOAuthUtilities utilities,
            IAuthenticationStorageAdapter authenticationStorageAdapter,
            IUserAdapter userAdapter,
            IHostSettingsProvider hostSettingsProvider,
            IOAuthLocker oAuthLocker,
            IExceptionLogger exceptionLogger)
        {
            this.utilities = utilities;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.userAdapter = userAdapter;
            this.hostSettingsProvider = hostSettingsProvider;
            this.oAuthLocker = oAuthLocker;
            this.exceptionLogger = exceptionLogger;
        }

        public DateTime? SuppressLoginDueTime { get; set; }

        /// <summary>
        /// Read again on every use, so a change of host is picked up. It is empty when no host
        /// settings are available.
        /// </summary>
        private string CurrentClientId => hostSettingsProvider.GetCurrentSettings()?.ClientId ?? string.Empty;

        public CustomAuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null) =>
            utilities.GetAuthenticationConfiguration(clientId, clientSecret);

        /// <summary>
        /// The explicit interface member forwards to the public overload, which returns the derived
        /// configuration type.
        /// </summary>
        AuthenticationConfiguration IAuthenticationAdapter.GetAuthenticationConfiguration(string clientId, string clientSecret) =>
            GetAuthenticationConfiguration(clientId, clientSecret);

        /// <summary>
        /// Writes whatever the exchange returns, null included, so a failed exchange also clears
        /// the client's stored tokens. It returns false in that case.
        /// </summary>
        public bool SaveAccessToken(Uri redirectUri)
        {
            return oAuthLocker.ExecuteLocked(CurrentClientId, () => SaveTokens(utilities.ObtainAccessToken(redirectUri), CurrentClientId));
        }

        /// <summary>
        /// Same as the overload above, but for the given client, and the success flag is dropped.
        /// </summary>
        public void SaveAccessToken(Uri redirectUri, string clientId, string clientSecret)
        {
            oAuthLocker.ExecuteLocked(clientId, () => SaveTokens(utilities.ObtainAccessToken(redirectUri, clientId, clientSecret), clientId));
        }

        public bool SaveAccessToken(PkceAuthorizationData authorizationData)
        {
            return oAuthLocker.ExecuteLocked(CurrentClientId, () => SaveTokens(utilities.ObtainAccessToken(authorizationData), CurrentClientId));
        }

        /// <summary>
        /// Stores the tokens as given, with no exchange and no check of which user they belong to.
        /// </summary>
        public void SaveAccessToken(NdRefreshTokenResponse ndTokens, string clientId, string clientSecret)
        {
            oAuthLocker.ExecuteLocked(clientId, () => SaveTokens(ndTokens, clientId));
        }

        /// <summary>
        /// Null when the user lookup fails or returns no record.
        /// </summary>
        public string GetAuthenticatedUserName()
        {
            var userInfo = userAdapter.GetCurrentUserInfo();
            return userInfo.IsSuccessful ? userInfo.Result?.DisplayName : null;
        }

        /// <summary>
        /// Authentication cannot be switched off here: this is always true, and
        /// DisableAuthentication changes nothing.
        /// </summary>
        public bool IsAuthenticationEnabled() => true;

        public void DisableAuthentication()
        {
        }

        /// <summary>
        /// Only checks that a non-empty access token is stored. Expiry is not looked at.
        /// </summary>
        public bool IsClientAuthenticated(string clientId) =>
            !string.IsNullOrEmpty(authenticationStorageAdapter.GetAccessToken(clientId));

        public UserInfo GetAuthenticatedUserInfo()
        {
            var userInfo = userAdapter.GetCurrentUserInfo();
            return userInfo.IsSuccessful ? userInfo.Result : null;
        }

        public string GetAccessToken(string key) => authenticationStorageAdapter.GetAccessToken(key);

        public string GetRefreshToken(string key) => authenticationStorageAdapter.RetrieveRefreshToken(key);

        public DateTime GetAccessTokenExpirationDate(string key) => authenticationStorageAdapter.GetAccessTokenExpirationDate(key);

        public NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret) =>
            utilities.GetUserInfo(redirectUri, clientId, clientSecret);

        public NdUserInfo GetUserInfo(string accessToken) => utilities.GetUserInfo(accessToken);

        /// <summary>Local removal only: nothing is revoked on the server.</summary>
        public void RemoveAccessTokens(string clientId) => authenticationStorageAdapter.SaveTokens(null, clientId);

        /// <summary>
        /// Returns false without touching storage when there is no refresh token, the server
        /// returns no tokens, or the tokens belong to another user. A CryptographicException also
        /// gives false, while other exceptions reach the caller.
        /// </summary>
        public bool TryObtainTokenByRefreshToken(string clientId, string clientSecret)
        {
            return oAuthLocker.ExecuteLocked(clientId, () =>
            {
                try
                {
                    var refreshToken = authenticationStorageAdapter.RetrieveRefreshToken(clientId);
                    if (string.IsNullOrEmpty(refreshToken))
                    {
                        return false;
                    }

                    var tokens = utilities.ObtainTokenByRefreshToken(refreshToken, clientId, clientSecret);
                    if (tokens == null)
                    {
                        return false;
                    }

                    // The new tokens must belong to the user who is signed in here.
                    var currentUserId = userAdapter.GetCurrentUserId();
                    // A failed lookup of the signed-in user counts as a mismatch. For example,
                    // with current user "u1" and new tokens for "u2", it returns false and the old
                    // tokens stay stored.
                    var tokensUser = utilities.GetUserInfo(tokens.AccessToken);
                    if (tokensUser == null || !currentUserId.IsSuccessful || !string.Equals(currentUserId.Result, tokensUser.Id))
                    {
                        return false;
                    }

                    authenticationStorageAdapter.SaveTokens(tokens, clientId);
                    return true;
                }
                catch (CryptographicException)
                {
                    return false;
                }
            });
        }

        public bool Authenticate(Uri redirectUri) => Authenticate(() => utilities.ObtainAccessToken(redirectUri));

        public bool Authenticate(PkceAuthorizationData authorizationData) => Authenticate(() => utilities.ObtainAccessToken(authorizationData));

        /// <summary>
        /// Tokens handed in directly go through the same user lookup before anything is stored.
        /// </summary>
        public bool Authenticate(NdRefreshTokenResponse tokens) => Authenticate(() => tokens);

        public bool TryRevokeAccessAndRefreshToken(string clientId, string clientSecret, string host)
        {
            return oAuthLocker.ExecuteLocked(clientId, () =>
            {
                try
                {
                    var accessToken = authenticationStorageAdapter.GetAccessToken(clientId);
                    var refreshToken = authenticationStorageAdapter.GetRefreshToken(clientId);
                    // The refresh token and then the access token are each revoked, using the
                    // access token to authorize. Both calls are made before either answer is
                    // checked.
                    var refreshRevoked = utilities.RevokeToken(accessToken, refreshToken, true, host);
                    var accessRevoked = utilities.RevokeToken(accessToken, accessToken, false, host);
                    // Only an explicit "not revoked" keeps the tokens. A null answer counts as
                    // success. With the refresh token revoked and a null answer for the access
                    // token, the tokens are cleared and it returns true.
                    if (refreshRevoked?.Revoked == false || accessRevoked?.Revoked == false)
                    {
                        return false;
                    }

                    authenticationStorageAdapter.SaveTokens(null, clientId);
                    return true;
                }
                catch (CryptographicException)
                {
                    return false;
                }
            });
        }

        public NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret) =>
            utilities.ObtainAccessToken(authorizationData, clientId, clientSecret);

        /// <summary>
        /// Signs in with the tokens obtained: they are stored, the user they belong to is read from the server
        /// and kept as the current user. False (and nothing kept) when no tokens came or the server does not
        /// answer who they belong to.
        /// </summary>
        private bool Authenticate(Func<NdRefreshTokenResponse> obtainTokens)
        {
            // Any exception, from the exchange, the lookup, the storage or the locker itself, is
            // logged and turned into false.
            try
            {
                var clientId = CurrentClientId;
                return oAuthLocker.ExecuteLocked(clientId, () =>
                {
                    var tokens = obtainTokens();
                    if (tokens == null || string.IsNullOrEmpty(tokens.AccessToken))
                    {
                        return false;
                    }

                    // The owner is looked up before anything is written, so a failed lookup leaves
                    // the stored tokens and the current user as they were.
                    var userInfo = utilities.GetUserInfo(tokens.AccessToken);
                    if (userInfo == null)
                    {
                        return false;
                    }

                    // Tokens are stored before the user record. If saving the user throws, the new
                    // tokens remain stored while the method still returns false.
                    authenticationStorageAdapter.SaveTokens(tokens, clientId);
                    userAdapter.SaveCurrentUserData(userInfo);
                    return true;
                });
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception);
                return false;
            }
        }

        /// <summary>
        /// Null is written too, which clears the client's tokens. The result only reports whether
        /// tokens came.
        /// </summary>
        private bool SaveTokens(NdRefreshTokenResponse tokens, string clientId)
        {
            authenticationStorageAdapter.SaveTokens(tokens, clientId);
            return tokens != null;
        }
    }
}

/*
 * Contract for signing a user in, keeping the resulting tokens and reading them back. Tokens reach
 * storage through SaveAccessToken overloads that take a redirect URI, PKCE authorization data or a
 * ready token response. Getters then read the access token, refresh token and expiry by a string
 * key. Other members refresh, revoke or remove tokens per client id, and fetch user info.
 */
using System;

using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAuthenticationAdapter
    {
        DateTime? SuppressLoginDueTime { get; set; }

        AuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null);
        bool SaveAccessToken(Uri redirectUri);
        void SaveAccessToken(Uri redirectUri, string clientId, string clientSecret);

        bool SaveAccessToken(PkceAuthorizationData authorizationData);

        /// <summary>
        /// Accepts the same response type that ObtainAccessToken returns, so the two can be
        /// chained.
        /// </summary>
        void SaveAccessToken(NdRefreshTokenResponse ndTokens, string clientId, string clientSecret);

        string GetAuthenticatedUserName();

        bool IsAuthenticationEnabled();

        void DisableAuthentication();

        bool IsClientAuthenticated(string clientId);

        UserInfo GetAuthenticatedUserInfo();

        string GetAccessToken(string key);

        string GetRefreshToken(string key);

        DateTime GetAccessTokenExpirationDate(string key);

        /// <summary>
        /// One overload resolves the user from a redirect URI and client credentials; the other
        /// resolves it from an access token.
        /// </summary>
        NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret);

        NdUserInfo GetUserInfo(string accessToken);

        void RemoveAccessTokens(string clientId);

        bool TryObtainTokenByRefreshToken(string clientId, string clientSecret);

        bool Authenticate(Uri redirectUri);

        bool Authenticate(PkceAuthorizationData authorizationData);

        bool TryRevokeAccessAndRefreshToken(string clientId, string clientSecret, string host);

        NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret);

    }
}

/*
 * Declares a contract for OAuth work against the server. It builds the authentication
 * configuration and obtains tokens either from a redirect URI or from PKCE authorization data,
 * with or without explicit client credentials. It also fetches user info, refreshes and revokes
 * tokens, and reports the tokens currently held.
 */
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.BusinessLogic
{
    public interface IOAuthUtilities
    {
        /// <summary>
        /// Both client credentials default to null, so a caller may pass neither, one or both.
        /// </summary>
        AuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null);
        NdRefreshTokenResponse ObtainAccessToken(Uri redirectUri);
        NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData);
        NdRefreshTokenResponse ObtainAccessToken(Uri redirectUri, string clientId, string clientSecret);
        NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret);
        NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret);
        NdUserInfo GetUserInfo(string accessToken);
        NdRefreshTokenResponse ObtainTokenByRefreshToken(string refreshToken, string clientId, string clientSecret);
        /// <summary>
        /// isRefreshToken says which kind of token tokenToRevoke is. The caller passes the access
        /// token and host separately.
        /// </summary>
        NdRevokeTokenResponse RevokeToken(string accessToken, string tokenToRevoke, bool isRefreshToken, string host);
        ActualTokensInfo GetActualTokens();
    }
}

using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Rest.Contracts.Controllers
{
    /// <summary>
    /// OAuth services.
    /// </summary>
    public interface IOAuth
    {
        /// <summary>
        /// Obtains tokens by code.
        /// </summary>
        /// <param name="code">The authorization code.</param>
        /// <param name="redirectUrl">The redirect URL.</param>
        /// <param name="ndAppId">The ZentaNor application ID.</param>
        /// <param name="ndAppSecret">The ZentaNor application secret.</param>
        /// <returns>OperationResult of <see cref="NdRefreshTokenResponse"/></returns>
        OperationResult<NdRefreshTokenResponse> ObtainTokensByCode(string code, string redirectUrl, string ndAppId, string ndAppSecret);

        /// <summary>
        /// Obtains tokens by code.
        /// </summary>
        /// <param name="code">The authorization code.</param>
        /// <param name="redirectUrl">The redirect URL.</param>
        /// <param name="ndAppId">The ZentaNor application ID.</param>
        /// <param name="ndAppSecret">The ZentaNor application secret.</param>
        /// <param name="codeVerifier">The code verifier corresponding to the challengecode verifier, that the client previously sent in the authorization request. The code verifier must used an unguessable, high entropy random string.</param>
        /// <returns>OperationResult of <see cref="NdRefreshTokenResponse"/></returns>
        OperationResult<NdRefreshTokenResponse> ObtainTokensByCode(string code, string codeVerifier, string redirectUrl, string ndAppId, string ndAppSecret);

        /// <summary>
        /// Obtains tokens by refresh token.
        /// </summary>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="ndAppId">The ZentaNor application ID.</param>
        /// <param name="ndAppSecret">The ZentaNor application secret.</param>
        /// <returns>OperationResult of <see cref="NdRefreshTokenResponse"/></returns>
        OperationResult<NdRefreshTokenResponse> ObtainTokensByRefreshToken(string refreshToken, string ndAppId, string ndAppSecret);

        /// <summary>
        /// Revokes token.
        /// </summary>
        /// <param name="accessToken">The access token.</param>
        /// <param name="token">token can be an access token or refresh token. Invalidates the token and any other related tokens (if the token is an access token, any related refresh tokens; if the token is a refresh token, any access tokens).  If the token is not a valid token, meaning the token has expired or has already been revoked, a http response of 200 will also be sent back.</param>
        /// <param name="hint">hint will hint at the type of the token passed in</param>
        /// <returns>OperationResult of <see cref="NdRevokeTokenResponse"/></returns>
        OperationResult<NdRevokeTokenResponse> RevokeToken(string accessToken, string token, TokenTypeHint hint, string host = null);

        /// <summary>
        /// Gets user info.
        /// </summary>
        /// <param name="userId">The user ID.</param>
        /// <param name="accessToken">The access token.</param>
        /// <returns>OperationResult of <see cref="NdUserInfo"/></returns>
        OperationResult<NdUserInfo> GetUserInfo(string userId, string accessToken);
    }
}

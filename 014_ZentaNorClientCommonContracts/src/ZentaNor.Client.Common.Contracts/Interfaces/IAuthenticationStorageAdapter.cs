/*
 * Token storage keyed by a string: SaveTokens writes a token response under a key, and the getters
 * read the access token, refresh token and expiry back by that key.
 */
using System;

using ZentaNor.Rest.Contracts.Models.V1;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAuthenticationStorageAdapter
    {
        DateTime GetAccessTokenExpirationDate(string key);
        string GetAccessToken(string key);
        string GetRefreshToken(string key);

        string RetrieveRefreshToken(string key);

        void SaveTokens(NdRefreshTokenResponse accessTokens, string key);

        void ClearAccessTokensData();

        void ResetCurrentUserInfo();
    }
}

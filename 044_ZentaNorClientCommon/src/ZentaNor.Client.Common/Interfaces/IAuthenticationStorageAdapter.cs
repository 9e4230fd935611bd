/*
 * Token storage contract. Every key parameter defaults to null, so callers may omit the key
 * entirely.
 */
using System;

using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IAuthenticationStorageAdapter
    {
        DateTime GetAccessTokenExpirationDate(string key = null);

        string GetAccessToken(string key = null);

        string GetRefreshToken(string key = null);

        string RetrieveRefreshToken(string key = null);

        void SaveTokens(NdRefreshTokenResponse accessTokens, string key = null);

        void SaveRenviDexTokenForExtensibilityClient(string clientId);

        void ResetAccessTokensExpirationTime();

        void ResetCurrentUserInfo();
    }
}

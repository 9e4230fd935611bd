/*
 * Authentication contract covering configuration lookup, token capture from a redirect URI, token
 * reads by key, user info lookup and token removal. Several members take a client id and secret
 * for extensibility clients, while the shorter overloads work without them.
 */
using System;

using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IAuthenticationAdapter
    {
        AuthenticationConfiguration GetAuthenticationConfiguration();

        AuthenticationConfiguration GetAuthenticationConfiguration(string clientId);

        /// <summary>
        /// Returns a bool, while the overload with client id and secret returns nothing and reports
        /// failure some other way.
        /// </summary>
        bool SaveAccessToken(Uri redirectUri);

        void SaveAccessToken(Uri redirectUri, string clientId, string clientSecret);

        string GetAuthenticatedUserName();

        bool IsAuthenticationEnabled();

        void DisableAuthentication();

        bool IsClientAuthenticated(string clientId);

        UserInfo GetAuthenticatedUserInfo();

        string GetAccessToken(string key);

        string GetRefreshToken(string key);

        DateTime GetAccessTokenExpirationDate(string key);

        NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret);

        void RemoveAccessTokens(string clientId);

        void SaveRenviDexTokenForExtensibilityClient(string clientId);

        /// <summary>
        /// Reports through its bool result whether a new token was obtained from a stored refresh
        /// token.
        /// </summary>
        bool TryObtainTokenByRefreshToken(string clientId, string clientSecret);

        bool Authenticate(Uri redirectUri);
    }
}

/*
 * Produces the OAuth settings a login needs, and turns authorization codes (from a redirect query
 * or PKCE data) or refresh tokens into token responses through IOAuth. It also fetches user info
 * and revokes tokens. When callers pass no client credentials, the id and secret from the current
 * host settings are used. GetActualTokens can instead take them from a ClientContext in the
 * logical call context. It refreshes that client's stored tokens under a per-client lock before
 * reading them back from storage.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using ZentaNor.Authorization.PKCE.Models;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Exceptions;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.BusinessLogic
{
    public class OAuthUtilities : IOAuthUtilities
    {
        /// <summary>
        /// Name of the redirect URI query parameter that carries the authorization code.
        /// </summary>
        private const string CodeParamName = "code";
        private const string WhrParameterNamet = "whr";
        /// <summary>
        /// The same value goes, escaped, into redirect_uri of OauthUri and into the code exchange
        /// of the redirect-URI flow, as OAuth requires the two to match.
        /// </summary>
        private const string ValidRedirectUri = "https://localhost/";

        /// <summary>
        /// Placeholders: {0} host name, {1} client id, {2} scope, {3} escaped redirect URI, {4} the
        /// whr fragment (empty or "&amp;whr=..."), {5} state.
        /// </summary>
        private const string OauthUri = "https://{0}/neWeb2/OAuth.aspx?ie7warn=N&client_id={1}&scope={2}&response_type=code&redirect_uri={3}{4}&state={5}&forceND2=Y";
        private const string LogoutUri = "https://{0}/neWeb2/mobile/logout.aspx";
        private const string LoginAbsolutePath = "/neWeb2/mobile/login.aspx";
        private const string WhrParameterFormat = "&whr={0}";
        /// <summary>
        /// Used for the PKCE path: as RedirectUri in ClientOptions and in the PKCE code exchange.
        /// </summary>
        private const string DefaultBrowserRedirectUri = "renvidex://OAuthCallback";
        private const string Scope = "read edit organize delete_doc admin"; 
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IOAuthLocker oAuthLocker;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEventStream globalEvents;
        private readonly ILoginSettings loginSettings;
        private readonly ZentaNor.Rest.Contracts.Controllers.IOAuth oAuth;

        public OAuthUtilities(IHostSettingsProvider hostSettingsProvider,
            ILoginSettings loginSettings,
            ZentaNor.Rest.Contracts.Controllers.IOAuth oAuth,
            IAuthenticationStorageAdapter authenticationStorageAdapter,
            IExceptionLogger exceptionLogger,
            IEventStream globalEvents,
            IOAuthLocker oAuthLocker)
        {
            this.hostSettingsProvider = hostSettingsProvider;
            this.loginSettings = loginSettings;
            this.oAuth = oAuth;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.exceptionLogger = exceptionLogger;
            this.globalEvents = globalEvents;
            this.oAuthLocker = oAuthLocker;
        }

        /// <summary>
        /// If either clientId or clientSecret is null or empty, both are replaced from host
        /// settings. A passed id with an empty secret is therefore discarded too.
        /// </summary>
        public AuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null)
        {
            var hostSettings = hostSettingsProvider.GetCurrentSettings();
            var actualWhrId = loginSettings.LoginRepoID;

            // A fresh GUID on every call, returned as StateValue so the caller can match it
            // against the state echoed on redirect.
            var state = Guid.NewGuid().ToString();

            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                clientId = hostSettings.ClientId;
                clientSecret = hostSettings.ClientSecret; 
            }

            // LoginRepoID appears in two forms: as a "&whr=" fragment inside OAuthUri and as a
            // dictionary in AdditionalRequestQueryParameters. Both are left out when it is empty.
            return new AuthenticationConfiguration
            {
                OAuthUri = new Uri(string.Format(OauthUri, hostSettings.Name, clientId, Scope,
                    Uri.EscapeDataString(ValidRedirectUri), BuildWhrUriParameter(actualWhrId), state)),
                LogoutUri = new Uri(string.Format(LogoutUri, hostSettings.Name)),
                LoginAbsolutePath = LoginAbsolutePath,
                ValidRedirectUriString = ValidRedirectUri,
                StateValue = state,
                ClientOptions = new ClientOptions
                {
                    AuthorizationHost = hostSettings.Name,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    RedirectUri = DefaultBrowserRedirectUri,
                    Scope = Scope,
                    ReturnAuthorizationData = true,
                    AdditionalRequestQueryParameters = BuildAdditionalRequestQueryParameters(actualWhrId)
                }
            };
        }

        public NdRefreshTokenResponse ObtainAccessToken(Uri redirectUri, string clientId, string clientSecret)
        {
            var query = HttpUtility.ParseQueryString(redirectUri.Query);
            var authorizationCode = query.Get(CodeParamName);

            // A redirect without a code returns null before any call to the server.
            if (string.IsNullOrEmpty(authorizationCode))
            {
                return null;
            }

            return oAuth.ObtainTokensByCode(authorizationCode, ValidRedirectUri, clientId, clientSecret).Result;
        }

        public NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData, string clientId, string clientSecret)
        {
            if (authorizationData == null)
            {
                return null;
            }

            // The PKCE exchange sends the code verifier with the code and uses
            // DefaultBrowserRedirectUri rather than ValidRedirectUri.
            return oAuth.ObtainTokensByCode(
                    authorizationData.AuthorizationCode, 
                    authorizationData.CodeVerifier,
                    DefaultBrowserRedirectUri,
                    clientId,
                    clientSecret)
                .Result;
        }

        /// <summary>
        /// Fills in the client credentials from the current host settings; the PKCE overload below
        /// does the same.
        /// </summary>
        public NdRefreshTokenResponse ObtainAccessToken(Uri redirectUri)
        {
            var hostSettings = hostSettingsProvider.GetCurrentSettings();
            return ObtainAccessToken(redirectUri, hostSettings.ClientId, hostSettings.ClientSecret);
        }

        public NdRefreshTokenResponse ObtainAccessToken(PkceAuthorizationData authorizationData)
        {
            var hostSettings = hostSettingsProvider.GetCurrentSettings();
            return ObtainAccessToken(authorizationData, hostSettings.ClientId, hostSettings.ClientSecret);
        }

        public NdUserInfo GetUserInfo(Uri redirectUri, string clientId, string clientSecret)
        {
            var query = HttpUtility.ParseQueryString(redirectUri.Query);
            var authorizationCode = query.Get(CodeParamName);

            // The code is checked here and again inside ObtainAccessToken; only the access token
            // from the exchange is used for the user info request.
            if (string.IsNullOrEmpty(authorizationCode))
            {
                return null;
            }

            var tokensResult = ObtainAccessToken(redirectUri, clientId, clientSecret);
            return oAuth.GetUserInfo(null, tokensResult.AccessToken).ToResult();
        }

        public NdRefreshTokenResponse ObtainTokenByRefreshToken(string refreshToken, string clientId, string clientSecret)
        {
            NdRefreshTokenResponse refreshTokenResponse = null;
            // An empty refresh token yields null with no server call.
            if (!string.IsNullOrEmpty(refreshToken))
            {
                refreshTokenResponse = oAuth.ObtainTokensByRefreshToken(refreshToken, clientId, clientSecret).Result;
            }

            return refreshTokenResponse;
        }

        public ActualTokensInfo GetActualTokens()
        {
            // Reads the context stored under "3dPartyClientId"; the cast requires the stored
            // object to be a ClientContext or null.
            var clientContext =
                (ClientContext)System.Runtime.Remoting.Messaging.CallContext.LogicalGetData("3dPartyClientId");

            var hostSettings = hostSettingsProvider.GetCurrentSettings();
            // The refresh result is ignored, so if refreshing fails the tokens returned are
            // whatever storage already holds for that client.
            ObtainNewAccessToken(hostSettings, clientContext, out var actualClientId);
            return new ActualTokensInfo
            {
                AccessToken = authenticationStorageAdapter.GetAccessToken(actualClientId),
                RefreshToken = authenticationStorageAdapter.GetRefreshToken(actualClientId),
                ExpirationDate = authenticationStorageAdapter.GetAccessTokenExpirationDate(actualClientId)
            };
        }

        public NdRevokeTokenResponse RevokeToken(string accessToken, string tokenToRevoke, bool isRefreshToken, string host)
        {
            // Both tokens must be non-empty, or null is returned without a call; isRefreshToken
            // picks the token type hint.
            if (!string.IsNullOrEmpty(tokenToRevoke) && !string.IsNullOrEmpty(accessToken))
            {
                var revokeResult = oAuth.RevokeToken(
                    accessToken, 
                    tokenToRevoke,
                    isRefreshToken ? TokenTypeHint.RefreshToken : TokenTypeHint.AccessToken,
                    host).Result;

                return revokeResult;
            }

            return null;
        }

        public NdUserInfo GetUserInfo(string accessToken)
        {
            NdUserInfo result = null;
            // An empty access token yields null without a server call.
            if (!string.IsNullOrEmpty(accessToken))
            {
                result = oAuth.GetUserInfo(null, accessToken).ToResult();
            }

            return result;
        }

        private OperationResult ObtainNewAccessToken(HostInfo hostSettings, ClientContext clientContext,
            out string clientId)
        {
            string clientSecret;
            // A ClientContext, when present, overrides the host credentials. clientId is assigned
            // before the try, so the caller gets it even when the refresh fails.
            if (clientContext == null)
            {
                clientSecret = hostSettings.ClientSecret;
                clientId = hostSettings.ClientId;
            }
            else
            {
                clientId = clientContext.ClientId;
                clientSecret = clientContext.ClientSecret;
            }


            try
            {
                // lock for specific clientId only
                var clientIdForFunciton = clientId;

                // Reading the refresh token, exchanging it and saving the result all happen inside
                // the lock. A second caller for the same client therefore reads the refresh token
                // the first one saved. Tokens are saved only on success.
                return oAuthLocker.ExecuteLocked(clientId, () =>
                {
                    var refreshToken = authenticationStorageAdapter.GetRefreshToken(clientIdForFunciton);
                    var result = oAuth.ObtainTokensByRefreshToken(refreshToken, clientIdForFunciton, clientSecret);
                    if (result.IsSuccessful)
                    {
                        authenticationStorageAdapter.SaveTokens(result.Result, clientIdForFunciton);
                    }

                    return result;
                });
            }
            catch (CryptographicException)
            {
                globalEvents.Push(new LogoutMessage(null) { ClientId = clientId });
            }
            catch (NdException ex)
            {
                exceptionLogger.Log(ex, true, false);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex, true, false);
            }

            // Reached only after a caught exception; every failure path ends in this Failed
            // result.
            return new OperationResult { Status = OperationStatus.Failed };
        }

        private string BuildWhrUriParameter(string loginRepoIdValue)
        {
            // For example, "abc" gives "&whr=abc", and null or "" gives an empty string, so the
            // URI template stays valid.
            return string.IsNullOrEmpty(loginRepoIdValue) ? string.Empty : string.Format(WhrParameterFormat, loginRepoIdValue);
        }

        private Dictionary<string, string> BuildAdditionalRequestQueryParameters(string loginRepoIdValue)
        {
            // Returns null rather than an empty dictionary when there is no repository id.
            return string.IsNullOrEmpty(loginRepoIdValue) ? null : new Dictionary<string, string>()
            {
                { WhrParameterNamet, loginRepoIdValue }
            };
        }
    }
}

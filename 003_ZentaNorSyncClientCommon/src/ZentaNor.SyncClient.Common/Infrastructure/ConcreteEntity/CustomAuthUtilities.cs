/*
 * Builds the settings an OAuth sign-in needs for the current host and looks up user info for an
 * access token, on top of the shared OAuthUtilities behaviour. GetAuthenticationConfiguration
 * reads the current host settings and login settings on each call and fills in the client
 * credentials. It puts a fresh random state value into both the authorization URI and the returned
 * configuration. The same host name feeds the authorization, logout and OAuth endpoint addresses,
 * and the user agent comes from the injected provider.
 */
using System;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;


namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CustomAuthUtilities : OAuthUtilities, ICustomOAuthUtilities
    {
        /// <summary>
        /// This redirect URI is embedded, escaped, in the authorization URI and returned as
        /// ValidRedirectUriString, while ClientOptions carries DefaultBrowserRedirectUri instead.
        /// </summary>
        private const string ValidRedirectUri = "https://localhost/";
        /// <summary>
        /// Placeholders in order are the host name, the client id, the escaped redirect URI, the
        /// optional whr fragment (already prefixed with an ampersand, or empty) and the state
        /// value.
        /// </summary>
        private const string OAuthUri =
            "https://{0}/neWeb2/OAuth.aspx?ie7warn=N&client_id={1}&scope=full&response_type=code&redirect_uri={2}{3}&state={4}&forceND2=Y";

        private const string LogoutUri = "https://{0}/neWeb2/mobile/logout.aspx";
        private const string LoginAbsolutePath = "/neWeb2/mobile/login.aspx";
        private const string WhrParameter = "&whr={0}";
        private const string DefaultBrowserRedirectUri = "ndsync://OAuthCallback";
        private const string OAuthEndpointFormat = "https://{0}/v1/OAuth";
        private const string Scope = "full";

        /// <summary>
        /// Kept here as well as passed to the base constructor, so this class can read settings and
        /// call the API directly.
        /// </summary>
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IUserAgentProvider userAgentProvider;
        private readonly ILoginSettings loginSettings;
        private readonly IOAuth oAuth;


        public CustomAuthUtilities(IHostSettingsProvider hostSettingsProvider,
            ILoginSettings loginSettings,
            IOAuth oAuth,
            IAuthenticationStorageAdapter authenticationStorageAdapter,
            IExceptionLogger exceptionLogger,
            IEventStream globalEvents,
            IOAuthLocker oAuthLocker,
            IUserAgentProvider userAgentProvider)
            : base(hostSettingsProvider, loginSettings ,oAuth, authenticationStorageAdapter, exceptionLogger, globalEvents, oAuthLocker)
        {
            this.hostSettingsProvider = hostSettingsProvider;
            this.loginSettings = loginSettings;
            this.oAuth = oAuth;
            this.userAgentProvider = userAgentProvider;
        }


        public CustomAuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, 
            string clientSecret = null)
        {
            var currentSettings = hostSettingsProvider.GetCurrentSettings();
            var repoId = loginSettings.LoginRepoID;

            // The whr parameter is added only when a login repository id is set; otherwise its
            // placeholder collapses to nothing.
            var repoIdParam = !string.IsNullOrEmpty(repoId) 
                ? string.Format(WhrParameter, repoId) 
                : string.Empty;

            // A new GUID is made per call and returned as StateValue, so the caller can match it
            // against the state that comes back.
            var stateValue = Guid.NewGuid().ToString();

            // Both credentials come from the host settings when either argument is missing, so a
            // client id passed without a secret is replaced too.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                clientId = currentSettings.ClientId;
                clientSecret = currentSettings.ClientSecret;
            }

            return new CustomAuthenticationConfiguration {
                OAuthUri = new Uri(string.Format(OAuthUri, 
                    currentSettings.Name, 
                    clientId, 
                    Uri.EscapeDataString(ValidRedirectUri),
                    repoIdParam,
                    stateValue)),
                LogoutUri = new Uri(string.Format(LogoutUri, currentSettings.Name)),
                LoginAbsolutePath = LoginAbsolutePath,
                ValidRedirectUriString = ValidRedirectUri,
                StateValue = stateValue,
                ClientOptions = new ClientOptions()
                {
                    AuthorizationHost = currentSettings.Name,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    RedirectUri = DefaultBrowserRedirectUri,
                    Scope = Scope,
                    ProviderInformation = new ProviderInformation()
                    {
                        OAuthEndpoint = string.Format(OAuthEndpointFormat, currentSettings.Name),
                        UserAgent = userAgentProvider.GetUserAgentString()
                    }
                }
            };
        }


        public NdUserInfo GetUserInfo(string accessToken)
        {
            NdUserInfo userInfo = null;
            // A null or empty token returns null without calling the OAuth API.
            if (!string.IsNullOrEmpty(accessToken))
            {
                userInfo = oAuth.GetUserInfo(userId: null, accessToken: accessToken).ToResult();
            }

            return userInfo;
        }

    }
}

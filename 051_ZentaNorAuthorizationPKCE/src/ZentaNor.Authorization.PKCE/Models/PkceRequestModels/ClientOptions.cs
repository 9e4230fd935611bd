using System.Collections.Generic;

namespace ZentaNor.Authorization.PKCE.Models.PkceRequestModels
{
    /// <summary>
    /// The client that signs in and the authorization server it signs in with.
    /// </summary>
    public class ClientOptions
    {
        /// <summary>
        /// The host of the authorization page.
        /// </summary>
        public string AuthorizationHost { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        /// <summary>
        /// The protocol handler URI the browser is sent back to, e.g. "ndsync://OAuthCallback".
        /// </summary>
        public string RedirectUri { get; set; }

        public string Scope { get; set; }

        /// <summary>
        /// Returns the authorization code and the code verifier instead of requesting the tokens.
        /// </summary>
        public bool ReturnAuthorizationData { get; set; }

        /// <summary>
        /// More query parameters of the authorization page, e.g. "whr".
        /// </summary>
        public Dictionary<string, string> AdditionalRequestQueryParameters { get; set; }

        /// <summary>
        /// The token endpoint, needed unless <see cref="ReturnAuthorizationData"/> is set.
        /// </summary>
        public ProviderInformation ProviderInformation { get; set; }
    }
}

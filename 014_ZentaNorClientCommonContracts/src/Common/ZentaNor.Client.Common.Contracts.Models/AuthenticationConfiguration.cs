/*
 * Groups the settings a sign-in flow uses as one serializable data contract: the OAuth and logout
 * URIs, a redirect URI kept as a string, the login path, a state value and the client options.
 */
using System;
using System.Runtime.Serialization;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class AuthenticationConfiguration
    {
        [DataMember]
        public Uri OAuthUri { get; set; }

        [DataMember]
        public string ValidRedirectUriString { get; set; }

        [DataMember]
        public Uri LogoutUri { get; set; }

        [DataMember]
        public string LoginAbsolutePath { get; set; }

        [DataMember]
        public string StateValue { get; set; }

        [DataMember]
        public ClientOptions ClientOptions { get; set; }
    }
}

/*
 * Serializable authentication endpoints: the OAuth and logout addresses are Uri values, while the
 * valid redirect and login path stay raw strings.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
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
    }
}

using System.Runtime.Serialization;

namespace ZentaNor.Authorization.PKCE.Contracts
{
    /// <summary>
    /// The JSON answer of the token endpoint: the tokens, or an OAuth error.
    /// </summary>
    [DataContract]
    public class TokenResponseContract
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }

        [DataMember(Name = "error")]
        public string Error { get; set; }

        [DataMember(Name = "error_description")]
        public string ErrorDescription { get; set; }
    }
}

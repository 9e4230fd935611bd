using System;

namespace ZentaNor.Authorization.PKCE.Models
{
    /// <summary>
    /// One sign-in under way: the authorization page to open and the values its answer is checked and exchanged with.
    /// </summary>
    public class AuthorizationRequest
    {
        public string State { get; set; }

        public string CodeVerifier { get; set; }

        public string CodeChallenge { get; set; }

        public Uri AuthorizationUri { get; set; }
    }
}

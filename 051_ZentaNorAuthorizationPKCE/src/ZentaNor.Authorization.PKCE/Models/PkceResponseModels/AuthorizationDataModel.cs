namespace ZentaNor.Authorization.PKCE.Models.PkceResponseModels
{
    /// <summary>
    /// The authorization code and the code verifier that exchange it for tokens.
    /// </summary>
    public class AuthorizationDataModel
    {
        public string AuthorizationCode { get; set; }

        public string CodeVerifier { get; set; }
    }
}

namespace ZentaNor.Authorization.PKCE.Models.PkceResponseModels
{
    /// <summary>
    /// The result of a sign-in: the authorization data when the client asked for it, else the tokens.
    /// </summary>
    public class AuthorizationResponse
    {
        public AuthorizationDataModel AuthorizationDataModel { get; set; }

        public TokensModel TokensModel { get; set; }
    }
}

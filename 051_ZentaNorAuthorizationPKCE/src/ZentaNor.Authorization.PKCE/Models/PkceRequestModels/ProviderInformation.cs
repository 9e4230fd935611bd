namespace ZentaNor.Authorization.PKCE.Models.PkceRequestModels
{
    /// <summary>
    /// Where and as whom the tokens are requested.
    /// </summary>
    public class ProviderInformation
    {
        public string OAuthEndpoint { get; set; }

        public string UserAgent { get; set; }
    }
}

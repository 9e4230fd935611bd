namespace ZentaNor.Authorization.PKCE.Models.PkceResponseModels
{
    public class TokensModel
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string TokenType { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        public int ExpiresIn { get; set; }
    }
}

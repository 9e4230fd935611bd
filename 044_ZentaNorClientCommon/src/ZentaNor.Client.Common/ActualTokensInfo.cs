using System;

namespace ZentaNor.Client.Common
{
    /// <summary>
    /// The tokens of the signed-in user after they were renewed, handed to an outside application.
    /// </summary>
    public class ActualTokensInfo
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime ExpirationDate { get; set; }
    }
}

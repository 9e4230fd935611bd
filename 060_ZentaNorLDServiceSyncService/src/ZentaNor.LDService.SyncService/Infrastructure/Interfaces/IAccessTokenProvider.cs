namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    /// <summary>
    /// Gives a current access token for stored credentials in place of an expired one.
    /// </summary>
    public interface IAccessTokenProvider
    {
        /// <summary>
        /// A valid access token of the credentials: the stored one when another client has already renewed the expired
        /// one, else a new one obtained with the refresh token (both tokens are stored).
        /// </summary>
        string RefreshAccessToken(int credentialsId, string expiredAccessToken);
    }
}

namespace ZentaNor.SyncClient.Cryptographer
{
    /// <summary>
    /// ndSync's refresh token protection: the client's, for the current Windows user (DPAPI), with an entropy made of the
    /// application version and the user's SID, so that the token stored by ndSync can only be read back by the same user and version.
    /// </summary>
    public class RefreshTokenCryptographer : Client.Dal.Security.RefreshTokenCryptographer
    {
    }
}

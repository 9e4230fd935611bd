namespace ZentaNor.Client.Dal.Security
{
    /// <summary>
    /// Hides the values that the Splunk events carry about the user (the Windows SID): the same protection as the refresh
    /// tokens get, for the current Windows user
    /// </summary>
    public class Cryptographer : RefreshTokenCryptographer
    {
    }
}

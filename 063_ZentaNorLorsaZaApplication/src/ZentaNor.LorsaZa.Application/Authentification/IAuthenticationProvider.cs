namespace ZentaNor.LorsaZa.Application.Authentification
{
    /// <summary>
    /// Gives the sign-in of the current user on the ZentaNor platform, or null when the user is not signed in.
    /// </summary>
    public interface IAuthenticationProvider
    {
        AuthenticationInformation GetAuthenticationInformation();
    }

    public class AuthenticationInformation
    {
        public string AccessToken { get; set; }

        public string HostName { get; set; }
    }
}

/*
 * Token kinds; access_token aliases AccessToken, so that spelling parses too.
 */
namespace ZentaNor.Rest.Contracts.Enums
{
    public enum TokenTypeHint
    {
        Undefined = 0,
        AccessToken = 1,
        RefreshToken = 2,
        AuthorizationToken = 3,
        access_token = AccessToken
    }
}

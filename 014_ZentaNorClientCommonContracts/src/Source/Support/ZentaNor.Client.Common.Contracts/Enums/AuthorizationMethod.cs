/*
 * EmbeddedBrowser and EO are aliases for BuiltInBrowser, 1. EOWP is 2.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum AuthorizationMethod
    {
        DefaultBrowser,
        BuiltInBrowser,
        EOWP,
        EmbeddedBrowser = BuiltInBrowser,
        EO = BuiltInBrowser
    }
}

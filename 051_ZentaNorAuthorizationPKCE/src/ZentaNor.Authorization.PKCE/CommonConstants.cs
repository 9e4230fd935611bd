/*
 * Shared constant values: two query parameter names, the minimum and maximum code challenge
 * lengths, the default challenge method name, a callback prefix and an application name.
 */
namespace ZentaNor.Authorization.PKCE
{
    internal static class CommonConstants
    {
        public const string StateParameterName = "state";
        public const string CodeParameterName = "code";
        public const int MinCodeChallengeLength = 43;
        public const int MaxCodeChallengeLength = 128;
        public const string DefaultCodeChallengeEncryptionMethod = "S256";
        public const string ProtocolHandlerCallbackPrefix = "pkceCallback=";
        public const string ApplicationName = "PKCE";
    }
}

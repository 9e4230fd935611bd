/*
 * Reusable matching-expression strings that use ! for negation and && to combine terms. They
 * exclude void returns, constructors, property accessors, two sensitive interface types and
 * COM-visible members, or require assignability to the common interfaces.
 */
namespace ZentaNor.Decorators.Helpers
{
    public static class CommonMatchingExpressions
    {
        public const string NotVoid = "! exactIgnoreCase:System.Void";
        public const string NotConstructor = "! exactIgnoreCase:.ctor && ! exactIgnoreCase:.cctor";
        public const string NotProperty = "! regex:^(get_|set_).+$";
        /// <summary>
        /// The [^.]+ tail matches only names with no further namespace segment after Interfaces.
        /// </summary>
        public const string AssignableToCommonInterfaces = "assignableToRegex:^ZentaNor\\.Client\\.Common\\.Contracts\\.Interfaces.[^.]+$";
        public const string ExcludeSensitiveUserInformation = "! assignableTo:ZentaNor.Client.Common.Contracts.Interfaces.IAuthenticationStorageAdapter && ! assignableTo:ZentaNor.Client.Common.Contracts.Interfaces.IExtensibilityProvider";
        public const string NotComVisible = "! System.Runtime.InteropServices.ComVisibleAttribute";
    }
}

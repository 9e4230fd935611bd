/*
 * Shared log category names, a context key, a trace source name and a call-signature format
 * string.
 */
namespace ZentaNor.Decorators.Contract.Helpers
{
    public static class DecoratorConstants
    {
        public const string LogCategory = "Trace";
        public const string ExceptionLogCategory = "Exception";
        public const string ExtendedTracesLogCategory = "ExtendedTraces";
        public const string SplunkEventsTracesLogCategory = "SplunkEventsTraces";
        
        public const string InvocationContextGuid = "GUID";

        /// <summary>
        /// Example: formatting with Int32, Calc and Add gives (Int32)Calc::Add.
        /// </summary>
        public const string CallSignatureFormat = "({0}){1}::{2}";

        public const string ExtensibilityTraceSourceName = "ZentaNor.Client.COM";
    }
}

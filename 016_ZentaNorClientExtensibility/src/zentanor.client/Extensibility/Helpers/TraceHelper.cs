/*
 * Writes trace messages: event traces go through ExtensibilityTracingHelper as "method [type :
 * value]", and plain informational messages go straight to System.Diagnostics.Trace.
 */
namespace ZentaNor.Client.Extensibility.Helpers
{
    using System;

    using Common.Contracts;
    using Common.Infrastructure;

    public static class TraceHelper
    {
        /// <summary>
        /// Placeholders are the handler method name, the argument type name and the argument's
        /// text.
        /// </summary>
        private const string EventTraceFormat = "{0} [{1} : {2}]";
        
        
        public static void TraceEvent(this Delegate eventObject, Type argType, object arg)
        {
            // A null delegate has no handlers, so nothing is traced.
            if (eventObject != null)
            {
                ExtensibilityTracingHelper.WriteIfEnabled(string.Format(
                    EventTraceFormat, eventObject.Method.Name, argType.Name, arg.NullCheck(i => i.ToString())));
            }
        }

        /// <summary>
        /// Traces a message of the COM registration functions, which run without the client's container.
        /// </summary>
        public static void TraceInfo(string message)
        {
            System.Diagnostics.Trace.TraceInformation(message);
        }
    }
}

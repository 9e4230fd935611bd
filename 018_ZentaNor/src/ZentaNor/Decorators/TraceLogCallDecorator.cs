/*
 * When tracing is enabled, writes one "Trace" line before a decorated call and one after it
 * returns or throws, pairing them through a GUID and a Stopwatch kept in the call's
 * InvocationContext. The entry line lists each argument converted to text, with clientId and
 * clientSecret replaced by their SHA-256 hex digest. The exit line carries the elapsed
 * milliseconds and the result: a value, "void" or the exception message. Failures while formatting
 * a line are written to the "Exception" category instead of reaching the call.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.MethodArgumentTransformation;

namespace ZentaNor.Decorators
{
    public class TraceLogCallDecorator : ITraceLogCallDecorator
    {
        #region Fields

        /// <summary>
        /// Filled with GUID, signature and arguments, for example "{guid} -&gt; (Calc)inst::Int32
        /// Add(Int32, Int32)[a: 1, b: 2]".
        /// </summary>
        private const string BeforeCallMessageFormat = "{0} -> {1}[{2}]";
        /// <summary>
        /// Filled with GUID, elapsed ms, signature and result, for example "{guid} &lt;-[12]
        /// (Calc)inst::Int32 Add(Int32, Int32)[result: 3]".
        /// </summary>
        private const string AfterCallMessageFormat = "{0} <-[{1}] {2}[{3}]";
        private const string ExceptionResult = "exception: ";
        private const string ReturnResult = "result: ";
        private const string Null = "null";
        private const string Void = "void";

        /// <summary>
        /// Matched exactly against parameter names, case included.
        /// </summary>
        private string[] argumentsToHash = new string[] { "clientId", "clientSecret" };

        private readonly IEnvironmentHelper environmentHelper;
        private readonly INdLogger logger;
        private readonly ITraceMethodArgumentConverter traceMethodArgumentConverter;

        #endregion

        #region Public methods

        public TraceLogCallDecorator(IEnvironmentHelper environmentHelper, INdLogger logger,
            ITraceMethodArgumentConverter traceMethodArgumentConverter)
        {
            this.environmentHelper = environmentHelper;
            this.logger = logger;
            this.traceMethodArgumentConverter = traceMethodArgumentConverter;
        }

        public static string GetCallSignature(CallInformation callInformation)
        {
            // The instance is written with its ToString, and the method text comes from
            // MethodBase.ToString, such as "Int32 Add(Int32, Int32)".
            return $"({callInformation.Method.DeclaringType?.NullCheck(dt => dt.Name)}){callInformation.Instance}::{callInformation.Method}";
        }

        #endregion

        #region Protected methods

        protected string BuildArgumentString(CallInformation callInformation)
        {
            var methodArgs = callInformation.MethodArguments;
            // Returning early also keeps the trim below from running on an empty builder.
            if (methodArgs == null || methodArgs.Any() != true)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            // Arguments are paired with parameters by index, so the two counts must match.
            var parameterInfos = callInformation.Method.GetParameters();
            for (var i = 0; i < methodArgs.Count(); i++)
            {
                var arg = traceMethodArgumentConverter.ConvertToString(methodArgs[i]);
                // An empty conversion stays empty and is never hashed. For a listed name, a
                // clientId of "abc" is logged as its 64-character digest.
                var argValue = string.IsNullOrEmpty(arg) ? string.Empty : argumentsToHash.Contains(parameterInfos[i].Name) ? HashString(arg) : arg;
                sb.Append(parameterInfos[i].Name).Append(": ").Append(argValue).Append(", ");
            }
            sb.Length -= 2;
            return sb.ToString();
        }

        public static string HashString(string value)
        {
            using (var hashedProvider = new SHA256Managed())
            {
                string hashResult = string.Empty;

                // Characters outside ASCII are encoded as '?' before hashing.
                var providerResult = hashedProvider.ComputeHash(Encoding.ASCII.GetBytes(value), 0, Encoding.ASCII.GetByteCount(value));

                foreach (var hashByte in providerResult)
                {
                    // Two lowercase hex digits per byte give 64 characters for the 32-byte digest.
                    hashResult += hashByte.ToString("x2");
                }

                return hashResult;
            }
        }

        private string GetExceptionString(Exception exception)
        {
            return ExceptionResult + exception.Message;
        }

        private string GetResultString(CallInformation callInformation, object result)
        {
            // Constructors are not MethodInfo, so they get "result: " plus the value rather than
            // "void".
            if ((callInformation.Method as System.Reflection.MethodInfo)?.ReturnType == typeof(void))
            {
                return Void;
            }
            return ReturnResult + (result ?? Null);
        }

        private void TraceAfterCall(CallInformation callInfo, string resultString, long elapsedMilliseconds)
        {
            try
            {
                // A missing GUID throws here and is logged in the "Exception" category instead.
                var guid = callInfo.InvocationContext["GUID"];
                var callSignature = GetCallSignature(callInfo);
                WriteLog(string.Format(AfterCallMessageFormat, guid, elapsedMilliseconds, callSignature, resultString), "Trace");
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message, "Exception");
            }
        }

        protected virtual void WriteLog(string message, string logCategory)
        {
            logger.Write(message, logCategory);
        }

        protected virtual void TraceBeforeCall(CallInformation callInformation)
        {
            try
            {
                var guid = callInformation.InvocationContext["GUID"];
                var callSignature = GetCallSignature(callInformation);
                WriteLog(string.Format(BeforeCallMessageFormat, guid, callSignature, BuildArgumentString(callInformation)), "Trace");
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message, "Exception");
            }
        }

        public virtual void OnEntry(CallInformation callInfo)
        {
            if (!environmentHelper.IsTracingEnabled)
            {
                return;
            }

            // An existing GUID is reused, so every entry sharing this context logs under the same
            // id.
            if (!callInfo.InvocationContext.ContainsKey("GUID"))
            {
                callInfo.InvocationContext.Add("GUID", Guid.NewGuid());
            }

            var stopwatch = new Stopwatch();
            // Only the first entry starts a stopwatch. If one already exists, the new instance is
            // dropped and timing continues from the first entry.
            if (!callInfo.InvocationContext.ContainsKey("stopWatch"))
            {
                stopwatch.Start();
                callInfo.InvocationContext.Add("stopWatch", stopwatch);
            }

            TraceBeforeCall(callInfo);
        }

        public virtual void OnExit(CallInformation callInfo, object returnValue)
        {
            if (!environmentHelper.IsTracingEnabled)
            {
                return;
            }

            // This lookup sits outside any try: if OnEntry stored no stopwatch, it throws out of
            // OnExit.
            var stopwatch = (Stopwatch)callInfo.InvocationContext["stopWatch"];
            stopwatch.Stop();
            var resultString = GetResultString(callInfo, returnValue);
            TraceAfterCall(callInfo, resultString, stopwatch.ElapsedMilliseconds);
        }

        public virtual bool OnException(CallInformation callInfo, Exception exception)
        {
            if (!environmentHelper.IsTracingEnabled)
            {
                return false;
            }

            var stopwatch = (Stopwatch)callInfo.InvocationContext["stopWatch"];
            stopwatch.Stop();
            var resultString = GetExceptionString(exception);
            TraceAfterCall(callInfo, resultString, stopwatch.ElapsedMilliseconds);

            // Returns false whether or not the exception was traced.
            return false;
        }
        #endregion

    }
}

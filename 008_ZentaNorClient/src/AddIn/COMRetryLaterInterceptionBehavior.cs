// Its callers name it ComRetryLaterInterceptionBehavior (the two Outlook ones COMRetryLaterInterceptionBehavior).
global using ComRetryLaterInterceptionBehavior = ZentaNor.Client.AddIn.COMRetryLaterInterceptionBehavior;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.AddIn
{
    using Logger = Microsoft.Practices.EnterpriseLibrary.Logging.Logger;

    public class COMRetryLaterInterceptionBehavior : IInterceptionBehavior
    {
        /// <summary>
        /// Standard COM HRESULT for a server that is busy and asks the caller to try again later;
        /// every retry path here reacts only to this code.
        /// </summary>
        private const int RPC_E_SERVERCALL_RETRYLATER = unchecked((int) 0x8001010A);
        /// <summary>
        /// Only SuppressVbaEIgnoreException checks this code; no retry loop looks at it.
        /// </summary>
        private const int VBA_E_IGNORE = unchecked((int) 0x800AC472);
        /// <summary>
        /// Pause in milliseconds before each new attempt.
        /// </summary>
        private const int RETRY_TIMEOUT = 500;
        /// <summary>
        /// Placeholders: invocation GUID, retry count, UTC time of the first traced retry, elapsed
        /// time since then, call signature and argument list.
        /// </summary>
        private const string CALL_MESSAGE_FORMAT = "RPC_E_SERVERCALL_RETRYLATER:{0} -> [{1}][{2}][{3}] {4}[{5}]";
        private const string INVOCATION_CONTEXT_STARTED = "STARTED";
        private const string INVOCATION_CONTEXT_COUNT = "COUNT";

        /// <summary>
        /// Every call made through the returned proxy goes through Invoke below, so retry-later
        /// failures are retried transparently; InterfaceInterceptor needs T to be an interface.
        /// </summary>
        public static T GetWrapperFor<T>(T comObject)
            where T : class =>
            Intercept.ThroughProxy(
                comObject,
                new InterfaceInterceptor(),
                new IInterceptionBehavior[] { new COMRetryLaterInterceptionBehavior() });

        public static T Retry<T>(Func<T> calleeMethod)
        {
            // No attempt limit: a server that keeps answering retry-later blocks this thread
            // forever, while any other exception propagates on its first occurrence.
            while (true)
            {
                try
                {
                    return calleeMethod.Invoke();
                }
                catch (COMException e)
                {
                    if (e.ErrorCode == RPC_E_SERVERCALL_RETRYLATER)
                    {
                        Thread.Sleep(RETRY_TIMEOUT);
                        continue;
                    }
                    throw;
                }
            }
        }

        public static void Retry(Action action)
        {
            while (true)
            {
                try
                {
                    action.Invoke();
                    // Leaves the loop after one successful call; only the retry-later path reaches
                    // continue.
                    break;
                }
                catch (COMException e)
                {
                    if (e.ErrorCode == RPC_E_SERVERCALL_RETRYLATER)
                    {
                        Thread.Sleep(RETRY_TIMEOUT);
                        continue;
                    }
                    throw;
                }
            }
        }

        public static T RetryNumberOfTimes<T>(Func<T> calleeMethod, int retryCount)
        {
            // Worked example: with retryCount 3, attempts 1 and 2 sleep after a retry-later error,
            // and the filter fails on attempt 3 so its exception propagates; with 1 or less there
            // is no retry at all.
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return calleeMethod.Invoke();
                }
                catch (COMException e) when (e.ErrorCode == RPC_E_SERVERCALL_RETRYLATER && attempt < retryCount)
                {
                    Thread.Sleep(RETRY_TIMEOUT);
                }
            }
        }

        public static void RetryNumberOfTimes(Action action, int retryCount)
            => RetryNumberOfTimes(() => { action.Invoke(); return true; }, retryCount);

        /// <summary>
        /// Runs the action once and treats that single error code as success; every other exception
        /// propagates.
        /// </summary>
        public static void SuppressVbaEIgnoreException(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (COMException e)
            {
                if (e.ErrorCode == VBA_E_IGNORE)
                {
                    return;
                }
                throw;
            }
        }

        private void TraceCall(IMethodInvocation input)
        {
            try
            {
                // Invoke passes the same input on every retry, so this context survives between
                // attempts: the first traced retry seeds the GUID, counter and start time, and
                // later ones update them.
                if (!input.InvocationContext.ContainsKey("GUID"))
                {
                    input.InvocationContext.Add("GUID", Guid.NewGuid());
                    input.InvocationContext.Add(INVOCATION_CONTEXT_COUNT, 0);
                    input.InvocationContext.Add(INVOCATION_CONTEXT_STARTED, DateTime.UtcNow);
                }
                var guid = input.InvocationContext["GUID"];
                var count = (int) input.InvocationContext[INVOCATION_CONTEXT_COUNT];
                count++;
                var started = (DateTime) input.InvocationContext[INVOCATION_CONTEXT_STARTED];
                input.InvocationContext[INVOCATION_CONTEXT_COUNT] = count;
                TimeSpan duration = DateTime.UtcNow - started;

                var callMessage = string.Format(CALL_MESSAGE_FORMAT,
                    guid,
                    count,
                    started,
                    duration,
                    TraceLogCallHandler.GetCallSignature(input),
                    TraceLogCallHandler.GetArgumentsString(input.Arguments));

                Logger.Write(callMessage, "Trace");
            }
            catch (Exception e)
            {
                // Failures while tracing are logged, not thrown, so they cannot break the retry
                // loop.
                Logger.Write(e.Message, "Exception");
            }
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            while (true)
            {
                var methodReturn = getNext()(input, getNext);
                // The as cast yields null for exceptions that are not COMException, and NullCheck
                // gets false as the fallback, so those results are returned untouched.
                if (methodReturn.Exception == null ||
                    (methodReturn.Exception as COMException).NullCheck(e => e.ErrorCode == RPC_E_SERVERCALL_RETRYLATER, false) == false)
                {
                    return methodReturn;
                }
                // Only retries are traced; a call that succeeds first time writes nothing.
                if (EnvironmentHelper.IsTracingEnabled)
                {
                    TraceCall(input);
                }
                Thread.Sleep(RETRY_TIMEOUT);
            }
        }

        public System.Collections.Generic.IEnumerable<Type> GetRequiredInterfaces()
        {
            // The proxy needs no extra interfaces beyond the intercepted one.
            return Type.EmptyTypes;
        }

        public bool WillExecute => true;
    }
}

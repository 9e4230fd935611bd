/*
 * Turns a COM object into a proxy for interface T whose member calls keep retrying while the COM
 * server answers busy. Wrap builds the dynamic wrapper, and ImpromptuInterface's ActLike makes it
 * implement T. Each property get, property set or method call on the proxy then lands in
 * TryGetMember, TrySetMember or TryInvokeMember. Those find the member by reflection through the
 * per-instance caches and invoke it on the wrapped object. On an RPC_E_SERVERCALL_RETRYLATER COM
 * error they sleep and try again, with no limit on attempts. When tracing is enabled, TraceCall
 * logs each retry, using a per-call context that ties the attempts of one call together.
 */
using ImpromptuInterface;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Properties;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Infrastructure;

namespace ZentaNor.Client.AddIn
{
    using Logger = Microsoft.Practices.EnterpriseLibrary.Logging.Logger;

    public class ComRetryLaterWrapper<T> : DynamicObject
    {
        /// <summary>
        /// TraceCall fills the placeholders in this order: call GUID, retry count, time of the
        /// first traced retry, elapsed time since then, the "(declaring type)object::method" text,
        /// and the argument list.
        /// </summary>
        private const string CALL_MESSAGE_FORMAT = "RPC_E_SERVERCALL_RETRYLATER:{0} -> [{1}][{2}][{3}] {4}[{5}]";
        private const string INVOCATION_CONTEXT_STARTED = "STARTED";
        private const string INVOCATION_CONTEXT_COUNT = "COUNT";
        private readonly T _wrappedObject;
        /// <summary>
        /// This is compared against the inner COMException's ErrorCode; unchecked lets a hex value
        /// with its top bit set fit into a signed int.
        /// </summary>
        private const int RPC_E_SERVERCALL_RETRYLATER = unchecked((int)0x8001010A);
        /// <summary>
        /// Milliseconds the calling thread is blocked between attempts.
        /// </summary>
        private const int RETRY_TIMEOUT = 500;

        private readonly Type wrappedType;
        /// <summary>
        /// Keyed by member name only, so overloads are not told apart; a name that resolves to
        /// nothing is cached as null as well, so later calls skip reflection.
        /// </summary>
        private readonly ConcurrentDictionary<string, MethodInfo> methodsCache;
        private readonly ConcurrentDictionary<string, PropertyInfo> propertiesCache;
        /// <summary>
        /// Resolved from the container on first use, then shared by every wrapper of the same
        /// closed generic type because the field is static.
        /// </summary>
        private static readonly Lazy<IEnvironmentHelper> environmentHelper = new Lazy<IEnvironmentHelper>(() => InjectionContainer.Current.Resolve<IEnvironmentHelper>());


        /// <summary>
        /// Rejects any T that is not an interface with an ArgumentException, because the proxy
        /// returned by ActLike is built to implement an interface type.
        /// </summary>
        public static T Wrap<T>(T obj) where T : class
        {
            if (!typeof(T).IsInterface)
            {
                throw new ArgumentException("T must be an Interface");
            }

            return new ComRetryLaterWrapper<T>(obj).ActLike<T>();
        }

        private ComRetryLaterWrapper(T obj)
        {
            _wrappedObject = obj;
            wrappedType = typeof(T);

            methodsCache = new ConcurrentDictionary<string, MethodInfo>();
            propertiesCache = new ConcurrentDictionary<string, PropertyInfo>();
        }

        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            // DynamicObject's default returns false, so invoking the proxy itself like a delegate
            // fails at binding.
            return base.TryInvoke(binder, args, out result);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;
            // Lives for this one read, so every retry of it shares one trace GUID, counter and
            // start time.
            var context = new Dictionary<string, object>();

            while (true)
            {
                var property = GetProperty(binder.Name);
                // Unknown names fall back to DynamicObject, which reports the member as not found.
                if (property == null) { return base.TryGetMember(binder, out result); }

                try
                {
                    result = property.GetValue(_wrappedObject);
                    break;
                }
                catch (TargetInvocationException invocationException) when (invocationException.InnerException is COMException e)
                {
                    // Only the busy-server code is retried, and the loop has no attempt cap: the
                    // read repeats until it succeeds or a different error occurs.
                    if (e.NullCheck(ex => ex.ErrorCode == RPC_E_SERVERCALL_RETRYLATER))
                    {
                        if (environmentHelper.Value.IsTracingEnabled)
                            TraceCall(context, property?.GetMethod, new object[0]);

                        Thread.Sleep(RETRY_TIMEOUT);
                        continue;
                    }

                    // Any other COM error is rethrown without the TargetInvocationException
                    // wrapper and keeps its original stack trace; invocation exceptions that do
                    // not wrap a COMException are not caught here.
                    ExceptionDispatchInfo.Capture(e).Throw();
                }
            }

            return true;
        }

        /// <summary>
        /// Looks on T first, then on each interface from GetInterfaces, taking the first match; the
        /// second pass is needed because Type.GetProperty on an interface does not search its base
        /// interfaces.
        /// </summary>
        private PropertyInfo GetProperty(string propertyName)
        {
            if (!propertiesCache.TryGetValue(propertyName, out var method))
            {
                method = wrappedType.GetProperty(propertyName);
                if (method == null)
                {
                    foreach (var interfaceType in wrappedType.GetInterfaces())
                    {
                        method = interfaceType.GetProperty(propertyName);
                        if (method != null) break;
                    }
                }

                // TryAdd keeps any existing entry, so if two threads resolve the same name at
                // once, the first stored result stays.
                propertiesCache.TryAdd(propertyName, method);
            }

            return method;
        }

        /// <summary>
        /// Uses the same name-only lookup, base-interface fallback and null caching as GetProperty,
        /// applied to methods.
        /// </summary>
        private MethodInfo GetMethod(string methodName)
        {
            if (!methodsCache.TryGetValue(methodName, out var method))
            {
                method = wrappedType.GetMethod(methodName);
                if (method == null)
                {
                    foreach (var interfaceType in wrappedType.GetInterfaces())
                    {
                        method = interfaceType.GetMethod(methodName);
                        if (method != null) break;
                    }
                }

                methodsCache.TryAdd(methodName, method);
            }

            return method;
        }

        /// <summary>
        /// Writes through the same resolve, invoke and retry-on-busy loop as TryGetMember; the only
        /// traced argument is the value being assigned.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            var context = new Dictionary<string, object>();

            while (true)
            {
                var property = GetProperty(binder.Name);
                if (property == null) { return base.TrySetMember(binder, value); }

                try
                {
                    property.SetValue(_wrappedObject, value);
                    break;
                }
                catch (TargetInvocationException invocationException) when (invocationException.InnerException is COMException e)
                {
                    if (e.NullCheck(ex => ex.ErrorCode == RPC_E_SERVERCALL_RETRYLATER))
                    {
                        if (environmentHelper.Value.IsTracingEnabled)
                            TraceCall(context, property?.SetMethod, new object[] { value });

                        Thread.Sleep(RETRY_TIMEOUT);
                        continue;
                    }

                    ExceptionDispatchInfo.Capture(e).Throw();
                }
            }

            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            return base.TryGetIndex(binder, indexes, out result);
        }

        /// <summary>
        /// Args go to MethodInfo.Invoke unchanged, and the returned value becomes the result of the
        /// call on the proxy.
        /// </summary>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = null;
            var context = new Dictionary<string, object>();

            while (true)
            {
                var method = GetMethod(binder.Name);
                if (method == null) { return base.TryInvokeMember(binder, args, out result); }

                try
                {
                    result = method.Invoke(_wrappedObject, args);
                    break;
                }
                catch (TargetInvocationException invocationException) when (invocationException.InnerException is COMException e)
                {
                    if (e.NullCheck(ex => ex.ErrorCode == RPC_E_SERVERCALL_RETRYLATER))
                    {
                        if (environmentHelper.Value.IsTracingEnabled)
                            TraceCall(context, method, args);

                        Thread.Sleep(RETRY_TIMEOUT);
                        continue;
                    }

                    ExceptionDispatchInfo.Capture(e).Throw();
                }
            }

            return true;
        }

        /// <summary>
        /// The first call for a context seeds a new GUID, a count of 0 and the current UTC time,
        /// and each call then increments the count. For example, the third retry of one read logs
        /// count 3 and the time elapsed since the first retry was traced, not since the call began.
        /// </summary>
        private void TraceCall(IDictionary<string, object> context, MethodBase method, object[] args)
        {
            try
            {
                if (!context.ContainsKey("GUID"))
                {
                    context.Add("GUID", Guid.NewGuid());
                    context.Add(INVOCATION_CONTEXT_COUNT, 0);
                    context.Add(INVOCATION_CONTEXT_STARTED, DateTime.UtcNow);
                }

                var guid = context["GUID"];
                var currentCount = (int)context[INVOCATION_CONTEXT_COUNT] + 1;
                var timeStarted = (DateTime)context[INVOCATION_CONTEXT_STARTED];
                context[INVOCATION_CONTEXT_COUNT] = currentCount;
                var timeDifference = DateTime.UtcNow - (DateTime)context[INVOCATION_CONTEXT_STARTED];

                Logger.Write(string.Format(CALL_MESSAGE_FORMAT, guid, currentCount, timeStarted, timeDifference, $"({method?.DeclaringType.NullCheck(dt => dt.Name)}){_wrappedObject}::{method}", GetArgumentsString(method, args)), "Trace");
            }
            catch (Exception e)
            {
                // Failures while building or writing the trace are logged only as their message,
                // so tracing never ends the retry loop.
                Logger.Write(e.Message, "Exception");
            }
        }

        /// <summary>
        /// Pairs each argument with its parameter name: args {5, "x"} against parameters a and b
        /// give "a: 5, b: x". With no method, the names come out empty.
        /// </summary>
        public static string GetArgumentsString(MethodBase method, object[] args)
        {
            if (args == null || !args.Any())
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();
            var parameters = method?.GetParameters();

            for (var i = 0; i < args.Count(); i++)
            {
                stringBuilder.Append(parameters?.ElementAt(i)?.Name).Append(": ").Append(args[i]).Append(", ");
            }

            // Drops the trailing ", " left by the last pass; the early return for no arguments
            // keeps this from running on an empty builder.
            stringBuilder.Length -= 2;

            return stringBuilder.ToString();
        }
    }
}

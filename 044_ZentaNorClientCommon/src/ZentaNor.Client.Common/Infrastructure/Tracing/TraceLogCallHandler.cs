/*
 * Unity call handler that logs every intercepted call twice, before and after, through the virtual
 * WriteLog, which uses the Enterprise Library Logger by default. Both lines carry a GUID kept in
 * the invocation context, so they can be paired. The after line also carries the elapsed
 * milliseconds. Failures while building a log line are caught and logged in the exception
 * category, so they never change the call's result. Subclasses can override TraceBeforeCall and
 * WriteLog.
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace ZentaNor.Client.Common.Infrastructure.Tracing
{
	using Microsoft.Practices.EnterpriseLibrary.Logging;
	using Microsoft.Practices.Unity.InterceptionExtension;

	using System;
	using System.Diagnostics;

	using Interfaces;

	[Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ConfigurationElementType(typeof(Microsoft.Practices.EnterpriseLibrary.Common.Configuration.CustomCallHandlerData))]
	public class TraceLogCallHandler : ICallHandler
	{
		public const string LOG_CATEGORY = "Trace";

		public const string EXCEPTION_LOG_CATEGORY = "Exception";

		/// <summary>
		/// Key in the invocation context under which the call's GUID is kept.
		/// </summary>
		public const string INVOCATION_CONTEXT_GUID = "GUID";

		private const string CALL_SIGNATURE_FORMAT = "({0}){1}::{2}";

		protected const string BEFORE_CALL_MESSAGE_FORMAT = "{0} -> {1}[{2}]";

		private const string AFTER_CALL_MESSAGE_FORMAT = "{0} <-[{1}] {2}[{3}]";

		private const string EXCEPTION_RESULT = "exception: ";

		private const string RETURN_RESULT = "result: ";

		private const string NULL = "null";

		private const string VOID = "void";

		/// <summary>
		/// Produces "(declaring type name)target::method". For example,
		/// "(OrderService)App.OrderService::System.String Load(Int32)", when the target's ToString
		/// gives its type name.
		/// </summary>
		public static string GetCallSignature(IMethodInvocation input)
		{
			return string.Format(
				CALL_SIGNATURE_FORMAT,
				input.MethodBase.DeclaringType.NullCheck(dt => dt.Name),
				input.Target,
				input.MethodBase
			);
		}

		/// <summary>
		/// For example, parameters id = 5 and name = "x" give "id: 5, name: x". A null value
		/// appends nothing after its "name: ".
		/// </summary>
		public static string GetArgumentsString(IParameterCollection arguments)
		{
			if (arguments is null || arguments.Count == 0)
			{
				return string.Empty;
			}

			var result = new StringBuilder();
			for (var i = 0; i < arguments.Count; i++)
			{
				result.Append(arguments.ParameterName(i)).Append(": ").Append(arguments[i]).Append(", ");
			}

			// Removes the final ", ".
			result.Length -= 2;

			return result.ToString();
		}

		/// <summary>
		/// An exception takes priority over any return value. A void method gives "void", and a
		/// null return gives "result: null".
		/// </summary>
		private string GetResultString(IMethodInvocation input, IMethodReturn result)
		{
			if (result.Exception != null)
			{
				return EXCEPTION_RESULT + result.Exception.Message;
			}

			// The cast requires a MethodInfo; for other MethodBase kinds it throws, and
			// TraceAfterCall logs that instead.
			if (((MethodInfo)input.MethodBase).ReturnType == typeof(void))
			{
				return VOID;
			}

			return RETURN_RESULT + (result.ReturnValue ?? NULL);
		}

		private void TraceAfterCall(IMethodInvocation input, IMethodReturn result, long elapsedMilliseconds)
		{
			try
			{
				var guid = input.InvocationContext[INVOCATION_CONTEXT_GUID];
				var methodName = GetCallSignature(input);
				// For example, with a 12 ms call: "<guid> <-[12] <signature>[result: 42]".
				WriteLog(string.Format(AFTER_CALL_MESSAGE_FORMAT, guid, elapsedMilliseconds, methodName, GetResultString(input, result)), LOG_CATEGORY);
			}
			catch (Exception ex)
			{
				this.WriteLog(ex.Message, EXCEPTION_LOG_CATEGORY);
			}
		}

		protected virtual void WriteLog(string message, string logCategory)
		{
			Logger.Write(message, logCategory);
		}

		protected virtual void TraceBeforeCall(IMethodInvocation input)
		{
			try
			{
				var guid = input.InvocationContext[INVOCATION_CONTEXT_GUID];
				var methodName = GetCallSignature(input);
				WriteLog(string.Format(BEFORE_CALL_MESSAGE_FORMAT, guid, methodName, GetArgumentsString(input.Arguments)), LOG_CATEGORY);
			}
			catch (Exception ex)
			{
				this.WriteLog(ex.Message, EXCEPTION_LOG_CATEGORY);
			}
		}

		public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
		{
			// The GUID is added only if absent, so nested handlers on the same invocation log the
			// same GUID.
			if (!input.InvocationContext.ContainsKey(INVOCATION_CONTEXT_GUID))
			{
				input.InvocationContext.Add(INVOCATION_CONTEXT_GUID, Guid.NewGuid());
			}

			this.TraceBeforeCall(input);

			var sw = Stopwatch.StartNew();
			// The stopwatch times only the rest of the chain and the target, not the before-call
			// logging.
			var result = getNext()(input, getNext);
			sw.Stop();

			this.TraceAfterCall(input, result, sw.ElapsedMilliseconds);
			return result;
		}

		public int Order
		{
			get; set;
		}
	}
}

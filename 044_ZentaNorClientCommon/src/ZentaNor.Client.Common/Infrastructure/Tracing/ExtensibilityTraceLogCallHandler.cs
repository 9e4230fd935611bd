/*
 * Extends the base trace handler in two ways. Before-call lines list argument values, with values
 * of parameters named clientId or clientSecret replaced by SHA-256 hex digests. WriteLog sends
 * each category to its own TraceSource. After-call tracing is inherited, but since WriteLog is
 * virtual, those lines also go to the trace sources.
 */
namespace ZentaNor.Client.Common.Infrastructure.Tracing
{
	using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
	using Microsoft.Practices.Unity.InterceptionExtension;

	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// Trace log call handler for the extensibility (COM) infrastructure. It writes the trace messages and the
	/// tracing errors into their own trace sources, separated from the common log channel, and hashes the values
	/// of sensitive arguments before they are logged.
	/// </summary>
	[ConfigurationElementTypeAttribute(typeof(CustomCallHandlerData))]
	public class ExtensibilityTraceLogCallHandler : TraceLogCallHandler
	{
		public const string TRACE_SOURCE_NAME = "ZentaNor.Client.COM";

		private const string EXCEPTION_SOURCE_NAME = "ExtensibilityLogException";

		/// <summary>
		/// Each TraceSource is created once, on first use, and shared by all instances through the
		/// static Lazy fields.
		/// </summary>
		private static readonly Lazy<TraceSource> traceSource = new Lazy<TraceSource>(() => new TraceSource(TRACE_SOURCE_NAME));

		private static readonly Lazy<TraceSource> exceptionSource = new Lazy<TraceSource>(() => new TraceSource(EXCEPTION_SOURCE_NAME));

		protected override void TraceBeforeCall(IMethodInvocation input)
		{
			try
			{
				var guid = input.InvocationContext[INVOCATION_CONTEXT_GUID];
				var methodName = GetCallSignature(input);
				// Uses BuildArgumentString in place of the base GetArgumentsString, so that
				// sensitive values are hashed.
				WriteLog(string.Format(BEFORE_CALL_MESSAGE_FORMAT, guid, methodName, BuildArgumentString(input.Arguments)), LOG_CATEGORY);
			}
			catch (Exception ex)
			{
				this.WriteLog(ex.Message, EXCEPTION_LOG_CATEGORY);
			}
		}

		protected override void WriteLog(string message, string logCategory)
		{
			// Messages with any other category are dropped.
			if (logCategory == EXCEPTION_LOG_CATEGORY)
			{
				exceptionSource.Value.TraceInformation(message);
			}
			else if (logCategory == LOG_CATEGORY)
			{
				traceSource.Value.TraceInformation(message);
			}
		}

		/// <summary>
		/// Non-ASCII characters are encoded as "?" before hashing. The 32-byte digest is written as
		/// two lowercase hex digits per byte, giving 64 characters.
		/// </summary>
		public static string HashString(string value)
		{
			using (var sha256 = new SHA256Managed())
			{
				var hash = string.Empty;
				var hashedResult = sha256.ComputeHash(Encoding.ASCII.GetBytes(value), 0, Encoding.ASCII.GetByteCount(value));
				
				return hashedResult.Aggregate(hash, (current, item) => current + item.ToString("x2"));
			}
		}

		/// <summary>
		/// Matched against parameter names exactly, case included.
		/// </summary>
		private string[] ArgumentsToHash = {
			"clientId",
			"clientSecret"
		};

		private string BuildArgumentString(IParameterCollection arguments)
		{
			if (arguments is null || arguments.Count == 0)
			{
				return string.Empty;
			}

			var result = new StringBuilder();
			for (var i = 0; i < arguments.Count; i++)
			{
				// A null argument value makes ToString throw; TraceBeforeCall then logs the
				// exception message in the exception category instead of the trace line.
				var argument = ArgumentsToHash.Contains(arguments.ParameterName(i))
					? HashString(arguments[i].ToString())
					: arguments[i].ToString();
				result.Append(arguments.ParameterName(i)).Append(": ").Append(argument).Append(", ");
			}

			// Removes the final ", ".
			result.Length -= 2;

			return result.ToString();
		}
	}
}

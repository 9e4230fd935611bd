/*
 * Writes informational trace messages to two trace sources, ZentaNor.Client and ZentaNor.Splunk,
 * each gated by its own IEnvironmentHelper flag, which is checked again on every call.
 */
using System;
using System.Diagnostics;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure.Tracing
{
	/// <summary>
	/// Writes the client's trace messages, and the Splunk events that could not be sent, when the environment enables them.
	/// </summary>
	public static class TracingHelper
	{
		private static readonly Lazy<TraceSource> TraceSource
			= new Lazy<TraceSource>(() => new TraceSource("ZentaNor.Client"));

		private static readonly Lazy<TraceSource> SplunkTraceSource
			= new Lazy<TraceSource>(() => new TraceSource("ZentaNor.Splunk"));

		/// <summary>
		/// Resolved from the injection container on the first write, so the container must be set
		/// up before any trace call; later calls reuse that instance.
		/// </summary>
		private static readonly Lazy<IEnvironmentHelper> EnvironmentHelper
			= new Lazy<IEnvironmentHelper>(() => Contracts.Infrastructure.InjectionContainer.Current.Resolve<IEnvironmentHelper>());

		public static void WriteIfEnabled(string format, params object[] args)
		{
			if (EnvironmentHelper.Value.IsTracingEnabled)
			{
				TraceSource.Value.TraceInformation(format, args);
			}
		}

		public static void WriteSplunkEvent(string format, params object[] args)
		{
			if (EnvironmentHelper.Value.IsSplunkTracingEnabled)
			{
				SplunkTraceSource.Value.TraceInformation(format, args);
			}
		}
	}
}

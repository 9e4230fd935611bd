/*
 * Writes informational trace messages to a named TraceSource only while the resolved environment
 * helper reports tracing as enabled. The trace source and the helper are both created lazily on
 * the first WriteIfEnabled call, so the injection container must be ready by then.
 */
using System;
using System.Diagnostics;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
	public static class ExtensibilityTracingHelper
	{
		private static readonly Lazy<TraceSource> TraceSource
			= new Lazy<TraceSource>(() => new TraceSource("ZentaNor.Client.COM"));

		/// <summary>
		/// Resolved once, on first use, and reused for every later call.
		/// </summary>
		private static readonly Lazy<IEnvironmentHelper> EnvironmentHelper
			= new Lazy<IEnvironmentHelper>(() => ZentaNor.Client.Common.Contracts.Infrastructure.InjectionContainer.Current.Resolve<IEnvironmentHelper>());


		public static void WriteIfEnabled(string message)
		{
			if (EnvironmentHelper.Value.IsTracingEnabled)
			{
				TraceSource.Value.TraceInformation(message);
			}
		}
	}
}

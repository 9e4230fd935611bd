/*
 * Routes the base trace decorator's log output by category to one of two lazily created static
 * TraceSources. "Exception" goes to ExtensibilityLogException and "Trace" goes to
 * ZentaNor.Client.COM.
 */
using System;
using System.Diagnostics;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.MethodArgumentTransformation;

namespace ZentaNor.Decorators
{
    public class ExtensibilityTraceLogCallDecorator : TraceLogCallDecorator, IExtensibilityTraceLogCallDecorator
	{
		private const string ExceptionSourceName = "ExtensibilityLogException";

		private static readonly Lazy<TraceSource> traceSource = new Lazy<TraceSource>(() => new TraceSource("ZentaNor.Client.COM"));

		private static readonly Lazy<TraceSource> exceptionSource = new Lazy<TraceSource>(() => new TraceSource(ExceptionSourceName));

		public ExtensibilityTraceLogCallDecorator(IEnvironmentHelper environmentHelper, INdLogger logger, ITraceMethodArgumentConverter traceMethodArgumentConverter) : base(environmentHelper, logger, traceMethodArgumentConverter)
		{
		}

		protected override void WriteLog(string message, string logCategory)
		{
			// Any other category matches no case, so its message is dropped.
			switch (logCategory)
			{
				case "Exception":
					exceptionSource.Value.TraceInformation(message);
					break;
				case "Trace":
					traceSource.Value.TraceInformation(message);
					break;
			}
		}
	}
}

/*
 * Sends extensibility exceptions through their own exception-handling policy. It does this by
 * subclassing the shared ExceptionLogger and overriding its Log entry point.
 */
using System;
using DecoratorAddin.Attributes;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;

#pragma warning disable 618

namespace ZentaNor.Client.Common.Infrastructure
{
	[Ignore]
	public class ExtensibilityExceptionLogger : ExceptionLogger
	{
		/// <summary>
		/// Name of the exception-handling policy that every Log call on this logger passes to the
		/// base class.
		/// </summary>
		private const string ExtensibilityExceptionPolicy = "ExtensibilityLogException";

		public ExtensibilityExceptionLogger(IMessageProvider messageProvider, IEventStream globalEvents, IEnvironmentHelper environmentHelper) 
			: base(messageProvider, globalEvents, environmentHelper)
		{
		}

		public override void Log(Exception e, bool tryPublishToSplunk = true, bool forcePublishToSplunkIgnoreSettings = false)
		{
			// Delegates to the base overload that takes a policy name and passes both publishing
			// flags through unchanged.
			this.Log(e, ExtensibilityExceptionPolicy, tryPublishToSplunk, forcePublishToSplunkIgnoreSettings);
		}
	}
}

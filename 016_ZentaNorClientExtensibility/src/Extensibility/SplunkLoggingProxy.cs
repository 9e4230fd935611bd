/*
 * Publishes an outside caller's event info and data through the events publisher on a background
 * task, after a journal decorator has recorded the call's entry. When an authorization context is
 * present, the host's current client id and secret must match the session's, or the call fails
 * before authentication is tried. TryAuthenticate then decides whether publishing goes ahead. The
 * outcome is raised as an async event and stored in a result object that CheckResult returns for
 * polling callers.
 */
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.Extensibility
{
	using System;
	using ZentaNor.Client.COM.Interfaces;
	using ZentaNor.Client.COM.Models;
	using ZentaNor.Client.Common.Helpers;

	public class SplunkLoggingProxy : Common.Contracts.AutorizationContextBase, ISplunkLoggingProxy
	{
		/// <summary>
		/// Created on the first LogEvent call and shared by all instances, because the field is
		/// static.
		/// </summary>
		private static Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator =
			new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);

		private readonly AsyncEventHelper asyncEventHelper;
		private readonly ITaskFactoryHelper taskFactoryHelper;
		private readonly IExceptionLogger exceptionLogger;
		private readonly ISplunkEventsPublisher splunkEventsPublisher;
		private readonly IHostSettingsProvider hostSettingsProvider;

		private ISplunkLoggingResult operationResult;

		public SplunkLoggingProxy(
			AsyncEventHelper asyncEventHelper, 
			ITaskFactoryHelper taskFactoryHelper,
			IExceptionLogger exceptionLogger,
			IOfflineModeManager offlineModeManager,
			ISplunkEventsPublisher splunkEventsPublisher,
			IHostSettingsProvider hostSettingsProvider)
			: base (offlineModeManager)
		{
			this.asyncEventHelper = asyncEventHelper;
			this.taskFactoryHelper = taskFactoryHelper;
			this.exceptionLogger = exceptionLogger;
			this.splunkEventsPublisher = splunkEventsPublisher;
			this.hostSettingsProvider = hostSettingsProvider;
		}

		public event SplunkLoggingEventHandler SplunkLoggingResultEvent;

		[JournalMethod]
		public void LogEvent(
			[JournalParameter] ISplunkEventInfo eventInfo,
			[JournalParameter] ISplunkEventData eventData,
			bool raiseEvent = true)
		{
            // Records the call and its three arguments on the caller's thread, before any
            // background work starts.
            SplunkLoggingProxy.IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { eventInfo, eventData, raiseEvent }
            });

            // Replaced before the task starts, so CheckResult right after LogEvent returns this
            // call's result object, which is not filled yet.
            this.operationResult = new SplunkLoggingResult();
			this.taskFactoryHelper.StartNew(
				() =>
				{
					var hostInfo = this.hostSettingsProvider.GetCurrentSettings();

					if (this.HasContext)
					{ 
					  // Ordinal, case-sensitive comparison. A null hostInfo yields null values,
					  // which match only when the session values are null too.
					  if (!string.Equals(hostInfo?.ClientId, this.SessionClientId) ||
						   !string.Equals(hostInfo?.ClientSecret, this.SessionClientSecret))
					  {
						  this.PopulateResult(ExtensibilityResult.SaveOperationFail, raiseEvent);
						  return;
					  }
					}

					if (!this.TryAuthenticate(
						    operationResult => this.PopulateResult(operationResult, raiseEvent)))
					{
						return;
					}

					this.splunkEventsPublisher.LogExternalEventInfo(eventInfo, eventData);
					this.PopulateResult(ExtensibilityResult.Success, raiseEvent);
				},
				ex =>
				{
					this.exceptionLogger.Log(ex);
					this.PopulateResult(ExtensibilityResult.SaveOperationFail, raiseEvent);
				});
		}

		public ISplunkLoggingResult CheckResult()
		{
			return this.operationResult;
		}

		private void PopulateResult(ExtensibilityResult result, bool raiseEvent = true)
		{
			if (raiseEvent)
			{
				var eventArg = new SplunkLoggingEventArg(result);
				TraceHelper.TraceEvent(this.SplunkLoggingResultEvent, typeof(SplunkLoggingEventHandler), eventArg);
				asyncEventHelper.RaiseAsyncEvent(
					() => this.SplunkLoggingResultEvent != null,
					() => SplunkLoggingResultEvent(this, eventArg));
			}
			// Fills the stored result whether or not an event was raised.
			this.operationResult.NullCheck(i => i.InitializeResult(result));
		}

		void ISplunkLoggingProxy.SetAuthorizationContext(IAuthorizationContext context)
		{
			base.SetAuthorizationContext(context);
		}

	}
}

/*
 * Guards calls that return an OperationResult. Before the call, ShouldSkip<T> can replace it with
 * a fabricated result; after the call, OnExit reacts to the status. In offline mode, unless the
 * method carries BypassOfflineMode, the fabricated status is WarningCookiesRequired; when the
 * monitor reports ConnectionNotEstablished it is ServerUnavailable. OnExit pushes
 * UnauthenticatedMessage for Unauthenticated, logs ServerUnavailable with its status message, and
 * hands every status to the connection monitor.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Properties;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using System;
using System.Reflection;

namespace ZentaNor.Decorators
{
	public class OperationErrorDecorator : IOperationErrorDecorator
	{
		private readonly IEventStream globalEvents;
		private readonly IConnectionMonitor connectionMonitor;
		private readonly IExceptionLogger logger;
        private readonly IOfflineModeManager offlineModeManager;

        public OperationErrorDecorator(IEventStream globalEvents, IConnectionMonitor connectionMonitor, IExceptionLogger logger, IOfflineModeManager offlineModeManager)
		{
            this.offlineModeManager = offlineModeManager;
            this.globalEvents = globalEvents;
			this.connectionMonitor = connectionMonitor;
			this.logger = logger;
        }

		public bool ShouldSkip(CallInformation callInfo)
		{
			// Only the generic overload can produce a replacement result; this overload always
			// throws.
			throw new NotSupportedException();
		}

		public bool ShouldSkip<T>(CallInformation callInfo, out T result) where T : class
		{
			result = null;
			// Return types that are neither OperationResult nor a subtype of it are never skipped.
			if (!typeof(OperationResult).IsAssignableFrom(typeof(T)))
			{
				return false;
			}

			// The offline check runs first, so an offline client reports WarningCookiesRequired
			// even when the connection is also down.
			if (callInfo.Method.GetCustomAttribute(typeof(BypassOfflineMode)) == null && this.offlineModeManager.IsOfflineMode())
			{
				return this.CreateOperationResult(OperationStatus.WarningCookiesRequired, out result);
			}

			var connectionState = connectionMonitor.GetCurrentConnectionState();
			if (connectionState == ConnectionToZentaNorState.ConnectionNotEstablished)
			{
				return this.CreateOperationResult(OperationStatus.ServerUnavailable, out result);
			}

            return false;
		}

		public void OnExit(CallInformation callInfo, object returnValue)
		{
			var result = (OperationResult)returnValue;
			if (result.Status == OperationStatus.Unauthenticated)
			{
				globalEvents.Push(new UnauthenticatedMessage());
			}
			else if (result.Status == OperationStatus.ServerUnavailable)
			{
				logger.Log(new Exception(string.Format(Resources.ConnectionIssueLogItem, result.StatusMessage)), true, false);
			}

			connectionMonitor.HandleOperationResultStatus(result.Status);
		}

		private bool CreateOperationResult<T>(OperationStatus status, out T result) where T : class
		{
			result = null;
			// Activator.CreateInstance needs a public parameterless constructor on T. Only Status
			// is set on the created object here.
			if (Activator.CreateInstance(typeof(T)) is OperationResult returnObject)
			{
				returnObject.Status = status;
				result = returnObject as T;
				return true;
			}

			return false;
		}
	}
}

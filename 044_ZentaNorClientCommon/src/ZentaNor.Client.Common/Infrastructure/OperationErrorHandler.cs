/*
 * Unity call handler that turns connection state and operation status into notifications. While
 * the connection monitor reports Disconnected, it does not call the target. Instead it returns a
 * new instance of the method's return type with status ConnectionIssue. Otherwise it calls on; on
 * an Unauthenticated status it pushes an UnauthenticatedMessage, and on ConnectionIssue it logs
 * the status message. In both cases the monitor is then told the resulting status.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
	using Interfaces;

	using Microsoft.Practices.Unity.InterceptionExtension;

	using ZentaNor.Client.Common.Models.Messages;
	using ZentaNor.Rest.Client;

	using System;
	using System.Reactive;
	using System.Reflection;

	using Properties;

	public class OperationErrorHandler : ICallHandler
	{
		private readonly IEventStream globalEvents;

		private readonly IConnectionMonitor connectionMonitor;

		private readonly IExceptionLogger logger;

		public OperationErrorHandler(IEventStream globalEvents, IConnectionMonitor connectionMonitor, IExceptionLogger logger)
		{
			this.globalEvents = globalEvents;
			this.connectionMonitor = connectionMonitor;
			this.logger = logger;
		}

		public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
		{
			// Before invoking the method on the original target.
			IMethodReturn returnResult;
			if (this.connectionMonitor.GetCurrentConnectionState() == ConnectionToZentaNorState.Disconnected)
			{
				var methodInfo = input.MethodBase as MethodInfo;
				if (methodInfo != null)
				{
					// The return type needs a public parameterless constructor; if the created
					// object is not an OperationResult, the call simply goes on to the target.
					var instance = Activator.CreateInstance(methodInfo.ReturnType) as OperationResult;
					if (instance != null)
					{
						instance.Status = OperationStatus.ConnectionIssue;
						return input.CreateMethodReturn(instance);
					}
				}
			}

			returnResult = getNext()(input, getNext);

			if (returnResult.Exception == null)
			{
				// This path is reached only when no exception was returned, and it treats the
				// return value as an OperationResult.
				var operationResult = (OperationResult)returnResult.ReturnValue;
				if (operationResult.Status == OperationStatus.Unauthenticated)
				{
					this.globalEvents.Push(new UnauthenticatedMessage());
				}
				else if (operationResult.Status == OperationStatus.ConnectionIssue)
				{
					this.logger.Log(new Exception(string.Format(Resources.ConnectionIssueLogItem, operationResult.StatusMessage)));
				}

				// Successful statuses are reported too, so the monitor sees every completed call.
				this.connectionMonitor.HandleOperationResultStatus(operationResult.Status);
			}

			return returnResult;
		}

		public int Order { get; set; }
	}
}

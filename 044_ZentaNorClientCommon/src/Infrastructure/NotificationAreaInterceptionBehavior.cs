/*
 * Unity interception behavior that sends calls returning a subclass of OperationResult through a
 * handler pipeline: first the connection issue handler, then the unauthenticated handler. Every
 * other call goes straight to the next behavior. The constructor also sets the unauthenticated
 * handler's dialog texts from the resources, before any call is intercepted.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
	using Microsoft.Practices.Unity.InterceptionExtension;

	using ZentaNor.Client.Common.Models.Messages;
	using ZentaNor.Rest.Client;

	using Properties;

	using System;
	using System.Collections.Generic;
	using System.Reactive.Disposables;
	using System.Reflection;

	public class NotificationAreaInterceptionBehavior : IInterceptionBehavior
	{
		private readonly PipelineManager pipelineManager;

		private readonly OperationConnectionIssueHandler<ErrorNotificationOrConnectionIssueMessage> operationConnectionIssueHandler;

		private readonly OperationUnauthenticatedHandler operationUnauthenticatedHandler;

		public NotificationAreaInterceptionBehavior(
			PipelineManager pipelineManager, 
			OperationConnectionIssueHandler<ErrorNotificationOrConnectionIssueMessage> operationConnectionIssueHandler, 
			OperationUnauthenticatedHandler operationUnauthenticatedHandler)
		{
			this.pipelineManager = pipelineManager;
			this.operationConnectionIssueHandler = operationConnectionIssueHandler;
			this.operationUnauthenticatedHandler = operationUnauthenticatedHandler;

			// These assignments change the injected handler instance itself, not a copy held by
			// this behavior.
			this.operationUnauthenticatedHandler.OfflineConfirmation = Resources.OfflineConfirmation;
			this.operationUnauthenticatedHandler.DialogTitle = Resources.DialogTitle;
		}

		public IEnumerable<Type> GetRequiredInterfaces()
		{
			// No extra interfaces are added to the proxy.
			return Type.EmptyTypes;
		}

		public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
		{
			// A new pipeline is built on every call, though it holds the same two handler
			// instances each time.
			var pipeline = this.GetPipeline();

			var methodInfo = input.MethodBase as MethodInfo;
			// IsSubclassOf is strict, so a method declared to return exactly OperationResult skips
			// the pipeline, as do constructors, whose MethodBase is not a MethodInfo.
			if (methodInfo == null ||
				methodInfo.ReturnType.IsSubclassOf(typeof(OperationResult)) == false)
			{
				return getNext()(input, getNext);
			}

			// The lambda ends the handler chain by passing the possibly changed input on to the
			// next interception behavior.
			return pipeline.Invoke(input, (injectionInput, injectionInputGetNext) => getNext()(injectionInput, getNext));
		}

		public bool WillExecute
		{
			get
			{
				return true;
			}
		}

		private HandlerPipeline GetPipeline()
		{
			// Handlers run in list order, so the connection issue handler wraps the
			// unauthenticated one.
			return new HandlerPipeline(
				new List<ICallHandler>
				{
					this.operationConnectionIssueHandler,
					this.operationUnauthenticatedHandler
				});
		}
	}
}

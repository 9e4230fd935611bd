/*
 * Turns failed operations into ErrorNotificationOrConnectionIssueMessage events on the global
 * stream, for calls outside the Extensibility and Background areas. OnExit handles returned
 * results with status ServerUnavailable or ServerError. OnException handles exceptions matching
 * IsNdExceptionWithSuppressedHttpStatus, then throws Processed302And500Exception wrapping the
 * original. Subclasses change the area filter and the message type through the virtual
 * ShouldExecute and PushErrorNotification overloads.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using System;
using System.Linq;

namespace ZentaNor.Decorators
{
	public class OperationConnectionIssueDecorator : IOperationConnectionIssueDecorator
	{
		public static readonly OperationStatus[] MessageStatusesToHandle = new[]
		{
			OperationStatus.ServerUnavailable,
			OperationStatus.ServerError
		};

		public OperationConnectionIssueDecorator(IEventStream globalEvents)
		{
			GlobalEvents = globalEvents;
		}

		protected IEventStream GlobalEvents { get; private set; }

		protected virtual bool ShouldExecute(CallInformation callInfo)
		{
			var area = (callInfo.Instance as IAreaAwareClass)?.DecoratorArea;
			// A null area, from an instance that is not IAreaAwareClass, differs from both values,
			// so such calls are handled.
			return area != DecoratorArea.Extensibility && area != DecoratorArea.Background;
		}

		public bool OnException(CallInformation callInfo, Exception exception)
		{
			if (ShouldExecute(callInfo) && exception.IsNdExceptionWithSuppressedHttpStatus())
			{
				PushErrorNotification(exception);
				// The notification is pushed before the throw. Listeners receive the original
				// exception, while callers get it as the inner exception.
				throw new Processed302And500Exception("302/500 Warning Was Shown", exception);
			}

			return false;
		}

		public void OnExit(CallInformation callInfo, object returnValue)
		{
			if (!ShouldExecute(callInfo))
			{
				return;
			}

			var operationResult = (OperationResult)returnValue;
			if (operationResult != null && MessageStatusesToHandle.Contains(operationResult.Status))
			{
				PushErrorNotification(operationResult);
			}
		}

		protected virtual void PushErrorNotification(OperationResult operationResult)
		{
			GlobalEvents.Push(new ErrorNotificationOrConnectionIssueMessage { OperationResult = operationResult });
		}

		protected virtual void PushErrorNotification(Exception exception)
		{
			GlobalEvents.Push(new ErrorNotificationOrConnectionIssueMessage() { Exception = exception });
		}
	}
}

/*
 * Narrows the base connection-issue decorator to calls whose instance reports the Extensibility
 * area. It pushes ExtensibilityErrorNotificationOrConnectionIssueMessage on the shared event
 * stream in place of the base message type.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Decorators
{
	public class ExtensibilityOperationConnectionIssueDecorator : OperationConnectionIssueDecorator, IExtensibilityOperationConnectionIssueDecorator
	{
		public ExtensibilityOperationConnectionIssueDecorator(IEventStream globalEvents) : base(globalEvents)
		{
		}

		protected override bool ShouldExecute(CallInformation callInfo)
		{
			// An instance that is not IAreaAwareClass yields a null area, which fails this
			// comparison. This decorator skips such calls, unlike the base class, which handles a
			// null area.
			var area = (callInfo.Instance as IAreaAwareClass)?.DecoratorArea;
			return area == DecoratorArea.Extensibility;
		}

		protected override void PushErrorNotification(OperationResult operationResult)
		{
			GlobalEvents.Push(new ExtensibilityErrorNotificationOrConnectionIssueMessage { OperationResult = operationResult });
		}

		protected override void PushErrorNotification(System.Exception exception)
		{
			GlobalEvents.Push(new ExtensibilityErrorNotificationOrConnectionIssueMessage() { Exception = exception });
		}
	}
}

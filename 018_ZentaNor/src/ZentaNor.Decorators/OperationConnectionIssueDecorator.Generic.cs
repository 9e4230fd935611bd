/*
 * Decorator that turns failed operations into error messages on a shared event stream. OnException
 * pushes a TErrorMessage holding the exception when IsNdExceptionWithSuppressedHttpStatus matches,
 * then throws a Processed302And500Exception. OnExit pushes one holding the returned
 * OperationResult when its status is Error or Unauthorized. Both go through ShouldExecute, which
 * skips instances in the Foundation or Session areas.
 */
using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators
{
    public class OperationConnectionIssueDecorator<TErrorMessage> : IExceptionHandlerDecorator, IMethodExitWithReturnValueDecorator
        where TErrorMessage : ErrorNotificationOrConnectionIssueMessage, new()
    {
        private readonly IEventStream globalEvents;

        public OperationConnectionIssueDecorator(IEventStream globalEvents)
        {
            this.globalEvents = globalEvents;
        }

        /// <summary>
        /// Only these statuses trigger a message in OnExit; any other status passes without one.
        /// </summary>
        public static readonly OperationStatus[] MessageStatusesToHandle = new[] { OperationStatus.Error, OperationStatus.Unauthorized };

        /// <summary>
        /// An instance that is not IAreaAwareClass gives null here, and null differs from both
        /// areas, so such calls are still handled.
        /// </summary>
        protected virtual bool ShouldExecute(CallInformation callInformation)
        {
            var instance = callInformation.Instance as IAreaAwareClass;
            return instance?.DecoratorArea != DecoratorArea.Foundation && instance?.DecoratorArea != DecoratorArea.Session;
        }

        /// <summary>
        /// Returns false for exceptions it does not handle; a handled exception never reaches a
        /// return, because the wrapping exception is thrown.
        /// </summary>
        public bool OnException(CallInformation callInformation, Exception exception)
        {
            if (ShouldExecute(callInformation) && exception.IsNdExceptionWithSuppressedHttpStatus())
            {
                this.globalEvents.Push(new TErrorMessage
                {
                    Exception = exception
                });

                // The message is pushed before this throw, so the notification goes out even
                // though the call ends with an exception; the original exception is passed along.
                throw new Processed302And500Exception("302/500 Warning Was Shown", exception);
            }

            return false;
        }

        public void OnExit(CallInformation callInformation, object returnValue)
        {
            if (ShouldExecute(callInformation))
            {
                // This direct cast throws if the return value is a non-null value of another type;
                // a null return passes here and is skipped by the check below.
                var result = (OperationResult)returnValue;
                if (result is not null && MessageStatusesToHandle.Contains(result.Status))
                {
                    this.globalEvents.Push(new TErrorMessage
                    {
                        OperationResult = result
                    });
                }
            }
        }
    }
}

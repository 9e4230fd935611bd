/*
 * Runs as a Unity interception call handler: it lets the intercepted call run first, then inspects
 * the outcome. A returned OperationResult with status ConnectionFailed or PermanentFailure raises
 * a TErrorMessage carrying that result on the global event stream. An exception that
 * ExceptionLogger.IsNdExceptionWithSuppressedHttpStatus accepts is published the same way and
 * replaced by a Processed302And500Exception wrapping it. The return value itself is never altered.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reflection;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class OperationConnectionIssueHandler<TErrorMessage> : ICallHandler where TErrorMessage : ErrorNotificationOrConnectionIssueMessage, new()
    {
        private readonly IOfflineModeManager offlineModeManager;
        private readonly IEventStream globalEvents;

        public OperationConnectionIssueHandler(IOfflineModeManager offlineModeManager, IEventStream globalEvents)
        {
            this.offlineModeManager = offlineModeManager;
            this.globalEvents = globalEvents;
        }

        /// <summary>
        /// True only when the intercepted member is a method carrying the ExecuteOffline attribute.
        /// </summary>
        private bool CanExecuteOffline(IMethodInvocation input)
        {
            var methodInfo = input.MethodBase as MethodInfo;

            return methodInfo != null && methodInfo.GetCustomAttributes<ExecuteOffline>().Any();
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var message = getNext()(input, getNext);

            if (message.Exception == null)
            {
                // Every intercepted method must return an OperationResult. Any other return type
                // fails the cast, and a null result fails on Status.
                var operationResult = (OperationResult)message.ReturnValue;
                if (MessageStatusesToHandle.Contains(operationResult.Status))
                {
                    globalEvents.Push(new TErrorMessage { OperationResult = operationResult });
                }

            }
            else if (ExceptionLogger.IsNdExceptionWithSuppressedHttpStatus(message.Exception))
            {
                globalEvents.Push(new TErrorMessage { Exception = message.Exception });
                message.Exception = new Processed302And500Exception("302/500 Warning Was Shown", message.Exception);
            }

            return message;
        }

        public int Order { get; set; }

        /// <summary>
        /// The result statuses that raise a TErrorMessage in Invoke.
        /// </summary>
        public static readonly OperationStatus[] MessageStatusesToHandle = new[]
                                                                           {
                                                                               OperationStatus.ConnectionFailed,
                                                                               OperationStatus.PermanentFailure
                                                                           };
    }
}

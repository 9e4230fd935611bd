/*
 * Routes each service client call through a stack of decorators. Each public method passes its own
 * MethodBase, its arguments and a lambda that calls the client. CallDecoratedService runs that
 * lambda inside two nested retry loops: an authentication retry outside and a host-restart retry
 * inside. It then lets the connection-issue decorator absorb an escaping exception and notifies
 * the exit decorators. CallTracedService skips the authentication loop and connection-issue
 * handling. The result and the last exception move between the layers as ref parameters, and
 * InvokeTraced is the innermost step that actually runs the lambda.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter
    {
        /// <inheritdoc />
        public OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType)
        {
            // The argument array lists the parameters in declaration order, so decorators see
            // exactly what the lambda captures.
            return CallDecoratedService(
                MethodBase.GetCurrentMethod(),
                new object[] { id, storageItemType },
                () => CallServiceWithResult(client => client.GetItemInfo(id, storageItemType)));
        }

        /// <inheritdoc />
        public OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType)
        {
            return CallDecoratedService(
                MethodBase.GetCurrentMethod(),
                new object[] { id, storageItemType },
                () => CallServiceWithResult(client => client.GetStorageItemInfo(id, storageItemType)));
        }

        public void ForceCloseAttachment(string fileName)
        {
            // Runs on the traced path only, with no authentication retry or connection-issue
            // handling, so a failure that the trace decorator does not absorb reaches the caller.
            CallTracedService<object>(
                MethodBase.GetCurrentMethod(),
                new object[] { fileName },
                () =>
                {
                    CallService(client => client.ForceCloseAttachment(fileName));
                    // The client call returns nothing, so null fills the Func<object> shape, and
                    // the trace decorator's OnExit receives null.
                    return null;
                });
        }

        /// <inheritdoc />
        public OperationResult SetDocumentInfo(string id, List<ProfileAttribute> profile, string name, bool? allowClosed = null)
        {
            return CallDecoratedService(
                MethodBase.GetCurrentMethod(),
                new object[] { id, profile, name, allowClosed },
                () => CallServiceWithResult(client => client.SetDocumentInfo(id, profile, name, allowClosed)));
        }

        /// <inheritdoc />
        public OperationResult<NdDocumentInformation> SetContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name)
        {
            return CallDecoratedService(
                MethodBase.GetCurrentMethod(),
                new object[] { itemInfo, profile, name },
                () => CallServiceWithResult(client => client.SetContainerInfo(itemInfo, profile, name)));
        }

        public OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version,
            ApiVersion apiVersion, string operationId = null)
        {
            return CallDecoratedService(
                MethodBase.GetCurrentMethod(),
                new object[] { id, version, apiVersion, operationId },
                () => CallServiceWithResult(client => client.GetDocumentPreviewUrl(id, version, apiVersion, operationId)));
        }

        public OperationResult<UserInfo> GetUserInfoById(string userId)
        {
            return CallDecoratedService(
                MethodBase.GetCurrentMethod(),
                new object[] { userId },
                () => CallServiceWithResult(client => client.GetUserInfoById(userId)));
        }

        public bool GetPreserveAttachmentMarkup()
        {
            // Also runs on the traced path, so a failure absorbed by the trace decorator on the
            // first attempt leaves the default false as the returned value.
            return CallTracedService(
                MethodBase.GetCurrentMethod(),
                new object[0],
                () => CallServiceWithResult(client => client.GetPreserveAttachmentMarkup()));
        }

        /// <summary>
        /// Bundles the adapter instance, the method metadata and the arguments into the one object
        /// that every decorator receives.
        /// </summary>
        private CallInformation CreateCallInformation(MethodBase method, object[] arguments)
        {
            return new CallInformation
            {
                Instance = this,
                Method = method,
                MethodArguments = arguments
            };
        }

        private T CallDecoratedService<T>(MethodBase method, object[] arguments, Func<T> operation)
        {
            // If a handler absorbs an exception before any attempt assigns result, this default
            // value (null for reference types) is what the caller gets back.
            var result = default(T);
            var callInformation = CreateCallInformation(method, arguments);
            Exception exception = null;
            try
            {
                InvokeWithAuthenticationRetry(callInformation, operation, ref result, ref exception);
            }
            catch (Exception ex)
            {
                // When OnException returns true, the exception is dropped, and the code goes on to
                // the exit notifications with whatever result was last assigned.
                if (!((IExceptionHandlerDecorator)IOperationConnectionIssueDecorator.Value).OnException(callInformation, ex))
                {
                    // A bare throw keeps the original stack trace.
                    throw;
                }
            }

            ((IMethodExitWithReturnValueDecorator)IOperationConnectionIssueDecorator.Value).OnExit(callInformation, result);
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, result);
            // The connection-issue decorator is notified before the trace decorator.
            return result;
        }

        private T CallTracedService<T>(MethodBase method, object[] arguments, Func<T> operation)
        {
            var result = default(T);
            var callInformation = CreateCallInformation(method, arguments);
            Exception exception = null;
            InvokeWithHostRestart(callInformation, operation, ref result, ref exception);
            ((IMethodExitWithReturnValueDecorator)ITraceLogCallDecorator.Value).OnExit(callInformation, result);
            return result;
        }

        private void InvokeWithAuthenticationRetry<T>(CallInformation callInformation, Func<T> operation, ref T result, ref Exception exception)
        {
            // A new context for each call means ShouldRetry sees only this call's attempts.
            var retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    // Clears the previous attempt's exception so it cannot be reported again after
                    // a clean retry.
                    exception = null;
                    InvokeWithHostRestart(callInformation, operation, ref result, ref exception);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    retry = ((IRetryDecorator)IOperationUnauthenticatedDecorator.Value).ShouldRetry(callInformation, retryContext);
                    if (retry)
                    {
                        // In a do-while, continue jumps to the while test, and because retry is
                        // true here, the loop runs another attempt.
                        continue;
                    }

                    throw;
                }

                // Reached when nothing escaped, but exception can still hold an error that an
                // inner decorator absorbed, so the retry decorator can ask for another attempt
                // even then.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = ((IRetryDecorator)IOperationUnauthenticatedDecorator.Value).ShouldRetry(callInformation, retryContext);
            }
            while (retry);
        }

        private void InvokeWithHostRestart<T>(CallInformation callInformation, Func<T> operation, ref T result, ref Exception exception)
        {
            var retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    // Each pass calls InvokeTraced, so every host-restart attempt is logged on
                    // entry separately.
                    InvokeTraced(callInformation, operation, ref result, ref exception);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    // The host-restart decorator decides here, for a thrown exception, whether to
                    // try again or let it propagate to the authentication loop.
                    retry = ((IRetryDecorator)IRestartHostDecorator.Value).ShouldRetry(callInformation, retryContext);
                    if (retry)
                    {
                        continue;
                    }

                    throw;
                }

                // Same check for attempts where nothing was thrown, including ones whose exception
                // the trace decorator absorbed.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = ((IRetryDecorator)IRestartHostDecorator.Value).ShouldRetry(callInformation, retryContext);
            }
            while (retry);
        }

        private void InvokeTraced<T>(CallInformation callInformation, Func<T> operation, ref T result, ref Exception exception)
        {
            // Reset on every attempt so an exception from an earlier pass does not seem to belong
            // to this one.
            exception = null;
            try
            {
                ((IMethodEntryDecorator)ITraceLogCallDecorator.Value).OnEntry(callInformation);
                // If operation throws, result keeps the value from the previous attempt, or the
                // caller's default.
                result = operation();
            }
            catch (Exception ex)
            {
                exception = ex;
                // When the trace decorator returns true, the exception is not rethrown but stays
                // in the ref parameter, where the enclosing retry loops can still see it.
                if (!((IExceptionHandlerDecorator)ITraceLogCallDecorator.Value).OnException(callInformation, exception))
                {
                    throw;
                }
            }
        }
    }
}

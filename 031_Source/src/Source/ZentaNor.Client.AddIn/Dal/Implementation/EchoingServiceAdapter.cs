/*
 * Wraps two remote calls, container info and user groups, in a fixed chain of decorator hooks
 * around `CallServiceWithResult`. From innermost to outermost, the layers are trace logging around
 * each attempt, a restart-host retry loop, an unauthenticated retry loop, and a connection-issue
 * handler. Each layer receives the same `CallInformation` for the call. A hook's boolean result
 * decides whether an exception is rethrown or swallowed, and whether the call is attempted again.
 * Both methods follow the same step order, so a change to one usually belongs in the other.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Sends `id` and `operationId` to the client's `GetContainerInfo` through the decorator
        /// chain. It returns the last result assigned, or `default` if no attempt ever produced
        /// one.
        /// </summary>
        public OperationResult<StorageItemInfo> GetContainerInfo(string id, string operationId = null)
        {
            // Stays `default` (null) when every attempt throws and the connection-issue hook then
            // swallows the failure. In that case the caller receives null rather than an
            // exception.
            OperationResult<StorageItemInfo> methodReturnResult = default;

            // One `CallInformation` object is shared by every hook call in this method. This lets
            // each decorator see the same instance, method and arguments across all attempts.
            var _methodCallInformation = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { id, operationId }
            };
            Exception exception;
            try
            {
                // Created once per method call and reused across every outer attempt. The
                // restart-host context on the next lines is recreated on each outer attempt, so it
                // only accumulates state within one unauthenticated iteration.
                var retryContextOfIOperationUnauthenticatedDecorator = new DecoratorAddin.Decorators.RetryContext();
                bool shouldRetryUnauthenticated;

                // Example: attempt 1 throws, trace `OnException` returns false, and restart-host
                // `ShouldRetry` returns true. Attempt 2 then succeeds, and restart-host
                // `ShouldRetry` is asked again with a null exception and returns false.
                // Unauthenticated `ShouldRetry` also sees null and returns false, so the exit
                // hooks run once.
                do
                {
                    try
                    {
                        // Cleared before each outer attempt, so a later success is not reported to
                        // `ShouldRetry` with an earlier attempt's exception.
                        exception = null;
                        var retryContext = new DecoratorAddin.Decorators.RetryContext();
                        bool shouldRetryRestartHost;

                        do
                        {
                            try
                            {
                                // Cleared per inner attempt for the same reason as above.
                                exception = null;
                                try
                                {
                                    // `OnEntry` runs on every attempt, while the matching `OnExit`
                                    // runs only once, after all loops finish.
                                    ITraceLogCallDecorator.Value.OnEntry(_methodCallInformation);
                                    {
                                        // The lambda captures these local copies rather than the
                                        // parameters themselves.
                                        var _inId = id;
                                        var _inOperationId = operationId;
                                        methodReturnResult = this.CallServiceWithResult<OperationResult<StorageItemInfo>>(client => client.GetContainerInfo(_inId, _inOperationId), null);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    exception = exc;
                                    // If the trace hook returns true, the exception is swallowed
                                    // here but kept in `exception`. It then reaches restart-host
                                    // `ShouldRetry` through the normal path below instead of the
                                    // catch block.
                                    if (!ITraceLogCallDecorator.Value.OnException(_methodCallInformation, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                exception = exc;
                                retryContext.Exception = exception;
                                retryContext.ExecutionResult = methodReturnResult;
                                shouldRetryRestartHost = IRestartHostDecorator.Value.ShouldRetry(_methodCallInformation, retryContext);

                                if (shouldRetryRestartHost)
                                {
                                    // In a do-while, `continue` jumps to the `while` test. That
                                    // test is true here, so the attempt restarts.
                                    continue;
                                }

                                throw;
                            }

                            // Also reached after a successful or swallowed attempt. Restart-host
                            // `ShouldRetry` can still return true and repeat the call even though
                            // nothing was thrown.
                            retryContext.Exception = exception;
                            retryContext.ExecutionResult = methodReturnResult;
                            shouldRetryRestartHost = IRestartHostDecorator.Value.ShouldRetry(_methodCallInformation, retryContext);
                        }
                        while (shouldRetryRestartHost);
                    }
                    catch (Exception exc)
                    {
                        // Receives exceptions that the restart-host layer rethrew. The
                        // unauthenticated hook then decides between another full outer attempt and
                        // rethrowing.
                        exception = exc;
                        retryContextOfIOperationUnauthenticatedDecorator.Exception = exception;
                        retryContextOfIOperationUnauthenticatedDecorator.ExecutionResult = methodReturnResult;
                        shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_methodCallInformation, retryContextOfIOperationUnauthenticatedDecorator);

                        if (shouldRetryUnauthenticated)
                        {
                            continue;
                        }

                        throw;
                    }

                    // As at the inner level, unauthenticated `ShouldRetry` is also consulted when
                    // no exception escaped. It can therefore force another outer attempt based on
                    // the result alone.
                    retryContextOfIOperationUnauthenticatedDecorator.Exception = exception;
                    retryContextOfIOperationUnauthenticatedDecorator.ExecutionResult = methodReturnResult;
                    shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_methodCallInformation, retryContextOfIOperationUnauthenticatedDecorator);
                }
                while (shouldRetryUnauthenticated);
            }
            catch (Exception exc)
            {
                exception = exc;
                // When this hook returns true, the failure is swallowed. The method then returns
                // whatever `methodReturnResult` last held: `default`, or a value from an earlier
                // attempt.
                if (!IOperationConnectionIssueDecorator.Value.OnException(_methodCallInformation, exception))
                {
                    throw;
                }
            }

            // Exit hooks run in this order, connection-issue first and then trace. They run for
            // successes and swallowed failures, but are skipped whenever an exception is rethrown
            // out of the method.
            IOperationConnectionIssueDecorator.Value.OnExit(_methodCallInformation, methodReturnResult);
            ITraceLogCallDecorator.Value.OnExit(_methodCallInformation, methodReturnResult);

            return methodReturnResult;
        }

        /// <summary>
        /// Runs the same decorator chain as `GetContainerInfo` around the client's `GetUserGroups`.
        /// The argument array is empty because there are no parameters.
        /// </summary>
        public OperationResult<List<string>> GetUserGroups()
        {
            OperationResult<List<string>> methodReturnResult = default;

            var _methodCallInformation = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            Exception exception;
            try
            {
                // Shared across all outer attempts, like its counterpart in `GetContainerInfo`.
                var retryContextOfIOperationUnauthenticatedDecorator = new DecoratorAddin.Decorators.RetryContext();
                bool shouldRetryUnauthenticated;

                do
                {
                    try
                    {
                        exception = null;
                        var retryContext = new DecoratorAddin.Decorators.RetryContext();
                        bool shouldRetryRestartHost;

                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(_methodCallInformation);
                                    // There is no parameter copying here, because the lambda
                                    // captures no arguments.
                                    methodReturnResult = this.CallServiceWithResult<OperationResult<List<string>>>(client => client.GetUserGroups(), null);
                                }
                                catch (Exception exc)
                                {
                                    exception = exc;
                                    // A true result swallows the exception, which is then still
                                    // passed to restart-host `ShouldRetry` below.
                                    if (!ITraceLogCallDecorator.Value.OnException(_methodCallInformation, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                exception = exc;
                                retryContext.Exception = exception;
                                retryContext.ExecutionResult = methodReturnResult;
                                shouldRetryRestartHost = IRestartHostDecorator.Value.ShouldRetry(_methodCallInformation, retryContext);

                                if (shouldRetryRestartHost)
                                {
                                    continue;
                                }

                                throw;
                            }

                            // Reached when the attempt did not throw out of the trace layer.
                            // `exception` holds either null or the swallowed exception.
                            retryContext.Exception = exception;
                            retryContext.ExecutionResult = methodReturnResult;
                            shouldRetryRestartHost = IRestartHostDecorator.Value.ShouldRetry(_methodCallInformation, retryContext);
                        }
                        while (shouldRetryRestartHost);
                    }
                    catch (Exception exc)
                    {
                        exception = exc;
                        retryContextOfIOperationUnauthenticatedDecorator.Exception = exception;
                        retryContextOfIOperationUnauthenticatedDecorator.ExecutionResult = methodReturnResult;
                        shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_methodCallInformation, retryContextOfIOperationUnauthenticatedDecorator);

                        if (shouldRetryUnauthenticated)
                        {
                            continue;
                        }

                        throw;
                    }

                    retryContextOfIOperationUnauthenticatedDecorator.Exception = exception;
                    retryContextOfIOperationUnauthenticatedDecorator.ExecutionResult = methodReturnResult;
                    shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_methodCallInformation, retryContextOfIOperationUnauthenticatedDecorator);
                }
                while (shouldRetryUnauthenticated);
            }
            catch (Exception exc)
            {
                exception = exc;
                // A swallowed failure falls through to the exit hooks and returns the last stored
                // result, possibly null.
                if (!IOperationConnectionIssueDecorator.Value.OnException(_methodCallInformation, exception))
                {
                    throw;
                }
            }

            IOperationConnectionIssueDecorator.Value.OnExit(_methodCallInformation, methodReturnResult);
            ITraceLogCallDecorator.Value.OnExit(_methodCallInformation, methodReturnResult);

            return methodReturnResult;
        }

        /// <summary>
        /// Required by `IAreaAwareClass`. It is settable from outside and not read anywhere in this
        /// code.
        /// </summary>
        public DecoratorArea DecoratorArea { get; set; }

        /// <summary>
        /// Passes `environmentHelper` to the base class and adds no setup of its own.
        /// </summary>
        public EchoingServiceAdapter(IEnvironmentHelper environmentHelper)
            : base(environmentHelper)
        {
        }
    }
}

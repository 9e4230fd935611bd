/*
 * Forwards logging, version and location requests to a service client and wraps each forwarded
 * call in a fixed chain of decorator hooks that trace, retry or absorb failures. Every method
 * records itself and its arguments in a CallInformation, then runs the call inside a loop that
 * continues only while IRestartHostDecorator.ShouldRetry returns true, asked after both failed and
 * completed attempts. The four logging methods and GetTopProcessedVersionsInfo stop there. The
 * three methods returning OperationResult add an outer loop steered by
 * IOperationUnauthenticatedDecorator and an outermost handler on
 * IOperationConnectionIssueDecorator that may swallow a failure. Trace OnEntry fires once per
 * attempt, while the exit hooks fire once and only when the method returns normally.
 */
namespace ZentaNor.Client.AddIn.Dal
{
    using System;
    using System.Collections.Generic;
    using Common.Contracts.Infrastructure;
    using Common.Contracts.Interfaces;
    using Common.Contracts.Models;
    using Common.Contracts.Models.Splunk;
    using DecoratorAddin.Decorators;
    using Decorators.Contract;
    using Rest.Contracts.Models;
    using Rest.Contracts.Models.V2;

    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Sends the process info and exception details through client.LogExceptionToSplunk and
        /// returns nothing. The same call-information, retry-loop and trace-hook shape is repeated
        /// by the other three logging methods, so a change to the retry rules here has to be
        /// mirrored in each of them.
        /// </summary>
        public void LogException(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo)
        {
            // Built once per method call and reused across all attempts, so every decorator hook
            // sees the same Instance, Method and argument array.
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            // GetCurrentMethod yields the MethodInfo of this adapter method itself, not of the
            // client method, so the decorators can tell which adapter operation is running.
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            // Arguments are stored in parameter order so the hooks can match them to the
            // MethodInfo's parameters.
            callInformation.MethodArguments = new object[] { targetProcessInfo, exceptionInfo };

            // One context lives for the whole loop, so whatever ShouldRetry records in it carries
            // over from one attempt to the next.
            RetryContext retryContext = new RetryContext();
            while (true)
            {
                // Declared inside the loop so each attempt starts with no recorded exception; a
                // handled exception from one attempt is not reported again for the next.
                Exception exception = null;
                try
                {
                    try
                    {
                        // OnEntry runs on every attempt, not only the first, so a call retried
                        // twice produces three entry hooks but one exit hook.
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // The lambda captures the method's parameters, so every retry sends the
                        // same arguments.
                        CallService(client => client.LogExceptionToSplunk(targetProcessInfo, exceptionInfo), null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // If the trace decorator reports the exception as handled, it is swallowed
                        // here and execution falls through to the post-attempt ShouldRetry check
                        // with exception still set; otherwise the bare throw keeps the stack trace
                        // and hands the exception to the restart decorator below.
                        var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!isExceptionHandled)
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    // Reached for unhandled failures of OnEntry or the service call; the restart
                    // decorator chooses between another attempt and letting the exception escape,
                    // in which case the trace exit hook never runs.
                    exception = ex;
                    retryContext.Exception = exception;
                    // The call returns nothing, so there is never a result to report.
                    retryContext.ExecutionResult = null;
                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                // Reached after a successful call or a swallowed exception; ShouldRetry is asked
                // here too, so it can request a repeat even when nothing escaped, and a false
                // answer is the only normal way out of the loop.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                // An exception thrown by this ShouldRetry call is outside both try blocks and
                // leaves the method directly.
                var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                if (!retry)
                    break;
            }
            // Runs once, after the loop ends normally, with null because there is no return value.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Same structure as LogException, forwarding the backup-file content to
        /// client.LogLocalBackupFileCreated.
        /// </summary>
        public void LogLocalBackupFileCreated(TargetProcessInfo targetProcessInfo, LocalBackupFileCreated content)
        {
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { targetProcessInfo, content };

            RetryContext retryContext = new RetryContext();
            while (true)
            {
                Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        CallService(client => client.LogLocalBackupFileCreated(targetProcessInfo, content), null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!isExceptionHandled)
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = null;
                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                // As in LogException, the restart decorator is consulted after a completed or
                // swallowed attempt and may still ask for a repeat.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                if (!retry)
                    break;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Same structure as LogException, forwarding the benchmark content to
        /// client.LogTimeBenchmarkForAction.
        /// </summary>
        public void LogTimeBenchmarkForAction(TargetProcessInfo targetProcessInfo, TimeBenchmarkContent content)
        {
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { targetProcessInfo, content };

            RetryContext retryContext = new RetryContext();
            while (true)
            {
                Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        CallService(client => client.LogTimeBenchmarkForAction(targetProcessInfo, content), null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!isExceptionHandled)
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = null;
                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                // exception is null here unless the trace decorator swallowed a failure in this
                // attempt.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                if (!retry)
                    break;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Same structure as LogException, forwarding the load-time content to
        /// client.LogAddinLoadTime.
        /// </summary>
        public void LogAddinLoadTime(TargetProcessInfo targetProcessInfo, AddinLoadTimeContent content)
        {
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { targetProcessInfo, content };

            RetryContext retryContext = new RetryContext();
            while (true)
            {
                Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        CallService(client => client.LogAddinLoadTime(targetProcessInfo, content), null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!isExceptionHandled)
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = null;
                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                // The loop ends only when this call returns false; a decorator that always answers
                // true keeps resending the log entry.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                if (!retry)
                    break;
            }
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Returns the list from client.GetTopProcessedVersionsInfo for the given count, using the
        /// single restart loop of the logging methods but carrying the result into the retry
        /// context and exit hook; count is forwarded without any check.
        /// </summary>
        public List<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count)
        {
            // Declared outside the loop, so it stays null until an attempt completes, and a later
            // attempt that throws leaves the previous attempt's list in place.
            List<DocumentVersionShortInfo> result = default;
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { count };

            RetryContext retryContext = new RetryContext();
            while (true)
            {
                Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // Only a completed call assigns result; a throw leaves the earlier value
                        // untouched.
                        result = CallServiceWithResult(client => client.GetTopProcessedVersionsInfo(count), null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!isExceptionHandled)
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    // On a first failed attempt this is null; on a later one it is whatever an
                    // earlier attempt returned, since a throwing call never reassigns result.
                    retryContext.ExecutionResult = result;
                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                retryContext.Exception = exception;
                // The returned list is handed to ShouldRetry as well, so a retry can be requested
                // after a call that completed.
                retryContext.ExecutionResult = result;
                var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                if (!retry)
                    break;
            }
            // If a swallowed exception ended the loop, result may be null or an older attempt's
            // list, and that is what the caller receives.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Fetches collaboration spaces for a cabinet and adds two layers around the restart loop:
        /// an unauthenticated loop that can rerun the whole restart loop, and a connection-issue
        /// handler that can turn a final failure into a normal return. The optional skipToken,
        /// sortingInfo and operationId are forwarded as given, null included.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken = null, SortingInfo sortingInfo = null, string operationId = null)
        {
            // Returned unchanged, as its default, if no attempt completes and the connection-issue
            // decorator swallows the failure.
            OperationResult<Tuple<string, List<StorageItemInfo>>> result = default;
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { cabinetId, count, skipToken, sortingInfo, operationId };

            // Shared by all three layers and cleared at the start of each pass and each inner
            // attempt, so every layer sees the exception of the most recent attempt.
            Exception exception = null;
            try
            {
                // Created once, so state the unauthenticated decorator keeps in it persists across
                // all of its retries for this call.
                RetryContext unauthenticatedContext = new RetryContext();
                while (true)
                {
                    try
                    {
                        exception = null;
                        // Rebuilt on each pass of the outer loop, so after the unauthenticated
                        // decorator asks for another pass the restart decorator starts again with
                        // an empty context.
                        RetryContext getRowsContext = new RetryContext();
                        while (true)
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    // Every pass of either loop reaches this call again with the
                                    // same captured arguments, and OnEntry fires before each one.
                                    result = CallServiceWithResult(client => client.GetCollaborationSpaces(cabinetId, count, skipToken, sortingInfo, operationId), null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                                    if (!isExceptionHandled)
                                        throw;
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                getRowsContext.Exception = exception;
                                getRowsContext.ExecutionResult = result;
                                var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, getRowsContext);
                                if (shouldRetry)
                                    continue;

                                // When the restart decorator declines, the exception leaves the
                                // inner loop and is caught by the unauthenticated handler below
                                // rather than leaving the method.
                                throw;
                            }

                            getRowsContext.Exception = exception;
                            getRowsContext.ExecutionResult = result;
                            // This ShouldRetry sits inside the outer try, so an exception it
                            // throws is also routed to the unauthenticated decorator.
                            var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, getRowsContext);
                            if (!retry)
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when the restart loop gives up or its decorator throws; a true
                        // answer reruns the whole inner loop with a new restart context, and a
                        // false one rethrows to the connection-issue handler.
                        exception = ex;
                        unauthenticatedContext.Exception = exception;
                        unauthenticatedContext.ExecutionResult = result;
                        var retryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                        if (retryUnauthenticated)
                            continue;

                        throw;
                    }

                    // After a normal exit from the inner loop, the unauthenticated decorator still
                    // sees the last swallowed exception, if any, together with the result, and can
                    // request another full pass.
                    unauthenticatedContext.Exception = exception;
                    unauthenticatedContext.ExecutionResult = result;
                    var shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                    if (!shouldRetryUnauthenticated)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches failures from every inner layer, including thrown decorator hooks; if
                // the connection-issue decorator handles it, the method returns normally with
                // result at its default or an earlier attempt's value, otherwise the exception
                // propagates and no exit hook runs.
                exception = ex;
                var isExceptionHandled = IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception);
                if (!isExceptionHandled)
                    throw;
            }
            // Connection-issue exit runs before trace exit, both with the final result, whether
            // the call completed or a failure was absorbed by a decorator.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Fetches the locations tree for a document id with the same three-layer structure as
        /// GetCollaborationSpaces; only the client call and the argument list differ.
        /// </summary>
        public OperationResult<LocationsTree> GetDocumentLocationsTree(string id)
        {
            OperationResult<LocationsTree> result = default;
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { id };

            Exception exception = null;
            try
            {
                RetryContext unauthenticatedContext = new RetryContext();
                while (true)
                {
                    try
                    {
                        exception = null;
                        // Fresh for each outer pass, as in GetCollaborationSpaces, so restart
                        // state does not survive an unauthenticated retry.
                        RetryContext serviceCallContext = new RetryContext();
                        while (true)
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    // Reached again on every attempt of both loops, always with
                                    // the same captured id.
                                    result = CallServiceWithResult(client => client.GetDocumentLocationsTree(id), null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                                    if (!isExceptionHandled)
                                        throw;
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                serviceCallContext.Exception = exception;
                                serviceCallContext.ExecutionResult = result;
                                var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, serviceCallContext);
                                if (shouldRetry)
                                    continue;

                                // A declined restart hands the exception to the unauthenticated
                                // handler rather than ending the method.
                                throw;
                            }

                            serviceCallContext.Exception = exception;
                            serviceCallContext.ExecutionResult = result;
                            var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, serviceCallContext);
                            if (!retry)
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        unauthenticatedContext.Exception = exception;
                        unauthenticatedContext.ExecutionResult = result;
                        // A true answer starts a new pass with a new serviceCallContext; false
                        // sends the exception to the connection-issue handler.
                        var retryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                        if (retryUnauthenticated)
                            continue;

                        throw;
                    }

                    unauthenticatedContext.Exception = exception;
                    unauthenticatedContext.ExecutionResult = result;
                    var shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                    if (!shouldRetryUnauthenticated)
                        break;
                }
            }
            catch (Exception ex)
            {
                // An absorbed failure makes the method return result as it stands, which is
                // default if no attempt ever completed.
                exception = ex;
                var isExceptionHandled = IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception);
                if (!isExceptionHandled)
                    throw;
            }
            // Both exit hooks run only on a normal return or an absorbed failure.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Requests the permission for containerId through client.GetUserPermission using the same
        /// three-layer structure as GetCollaborationSpaces; the optional operationId is forwarded
        /// as given.
        /// </summary>
        public OperationResult<ContainerPermission> GetUserPermission(string containerId, string operationId = null)
        {
            OperationResult<ContainerPermission> result = default;
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodInfo.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { containerId, operationId };

            Exception exception = null;
            try
            {
                RetryContext unauthenticatedContext = new RetryContext();
                while (true)
                {
                    try
                    {
                        exception = null;
                        // Rebuilt on each outer pass, so restart state does not carry over once
                        // the unauthenticated decorator asks for a retry.
                        RetryContext serviceCallContext = new RetryContext();
                        while (true)
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    result = CallServiceWithResult(client => client.GetUserPermission(containerId, operationId), null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    var isExceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                                    if (!isExceptionHandled)
                                        throw;
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                serviceCallContext.Exception = exception;
                                serviceCallContext.ExecutionResult = result;
                                var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, serviceCallContext);
                                if (shouldRetry)
                                    continue;

                                // The rethrown exception is caught by the unauthenticated handler
                                // below, not by the caller.
                                throw;
                            }

                            serviceCallContext.Exception = exception;
                            serviceCallContext.ExecutionResult = result;
                            var retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, serviceCallContext);
                            if (!retry)
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        unauthenticatedContext.Exception = exception;
                        unauthenticatedContext.ExecutionResult = result;
                        var retryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                        if (retryUnauthenticated)
                            continue;

                        throw;
                    }

                    // Asked even after a completed inner loop, so a returned permission result can
                    // still trigger another full pass.
                    unauthenticatedContext.Exception = exception;
                    unauthenticatedContext.ExecutionResult = result;
                    var shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                    if (!shouldRetryUnauthenticated)
                        break;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                // When this returns true the failure is absorbed and the method continues to the
                // exit hooks with result unchanged.
                var isExceptionHandled = IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception);
                if (!isExceptionHandled)
                    throw;
            }
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            // May be default, or a value from an earlier attempt, when a decorator swallowed the
            // final failure.
            return result;
        }
    }
}

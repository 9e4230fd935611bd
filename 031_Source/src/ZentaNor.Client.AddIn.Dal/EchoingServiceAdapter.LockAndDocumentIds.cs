/*
 * Forwards service requests (background-saving flag, email response, lock and unlock, lock status,
 * cabinet and repository ids, document info, connection state) to a client obtained through
 * CallService or CallServiceWithResult, wrapping each in decorator hooks. Every method records its
 * own MethodBase and arguments in one CallInformation, fires the trace decorator's OnEntry before
 * each attempt and its OnExit once after the last. Four methods retry through a single
 * restart-host loop. The lock, unlock, lock-status and id lookups nest that loop inside an
 * unauthenticated-operation loop, which a connection-issue handler in turn wraps. The decorators
 * decide whether each failure is swallowed, retried or rethrown, so a returned value can still be
 * the type's default.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Reads the flag through one restart-host retry loop with trace hooks; returns false, the
        /// bool default, when a failure is swallowed before any attempt succeeds and no retry is
        /// requested.
        /// </summary>
        public bool GetWordAllowBackgroundSaving()
        {
            // Starts at default so the value given to ShouldRetry, OnExit and the caller is
            // defined even if the service call never assigns it.
            bool result = default(bool);
            // GetCurrentMethod runs in the method body rather than inside the lambda, so it yields
            // this adapter method; the empty array matches the parameterless signature. The same
            // CallInformation instance is passed to every hook on every attempt.
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            Exception exception = null;
            // Created once outside the loop, so the same RetryContext goes to ShouldRetry on every
            // attempt and anything the decorator stores on it carries over between attempts.
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            // Each pass is one attempt; the loop ends only when ShouldRetry answers false or an
            // exception leaves the method.
            do
            {
                try
                {
                    // Clears the previous attempt's exception so a failure swallowed earlier is
                    // not reported again after a later successful attempt.
                    exception = null;
                    try
                    {
                        // OnEntry sits inside the loop, so it fires once per attempt while OnExit
                        // fires once per call; a throw from OnEntry takes the same catch path as a
                        // service failure.
                        EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        // The lambda takes the client and calls the service method of the same
                        // name; its return value becomes this attempt's result. Result is not
                        // reset between attempts, so a failed attempt leaves the previous value in
                        // place.
                        result = CallServiceWithResult(client =>
                        {
                            return client.GetWordAllowBackgroundSaving();
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // A true answer swallows the exception: exception stays set and control
                        // falls through to the retry decision at the bottom of the loop. A false
                        // answer rethrows with a bare throw, keeping the original stack trace,
                        // into the outer catch.
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only exceptions the trace decorator refused to swallow, or that OnEntry or
                    // OnException threw, arrive here.
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    // In a do-while, continue jumps to the while condition, and shouldRetry is
                    // already true, so a new attempt starts. Example: attempt one throws,
                    // OnException returns false, ShouldRetry returns true; attempt two succeeds,
                    // ShouldRetry sees a null Exception and returns false, and the method returns
                    // attempt two's value.
                    shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    // Retry was refused, so the exception leaves the method and OnExit is never
                    // called for this invocation.
                    throw;
                }

                // Reached after a success or a swallowed exception; the decorator sees a null
                // Exception on success, the swallowed one otherwise, and may still ask for another
                // attempt.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);
            
            // Runs once, after the loop, with the final result; skipped whenever an exception
            // escapes.
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
        
        /// <summary>
        /// Sends the response through the single restart-host loop; being void, it passes null as
        /// the execution result to every ShouldRetry call and to OnExit, so the decorator can judge
        /// only by the exception.
        /// </summary>
        public void RespondEmail(DocumentInfo email, EmailResponseType responseType)
        {
            // The enum responseType is boxed into the argument array after email, in parameter
            // order.
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { email, responseType }
            };
            Exception exception = null;
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        // CallService is used instead of CallServiceWithResult because the service
                        // method returns nothing to assign.
                        CallService(client =>
                        {
                            client.RespondEmail(email, responseType);
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // If the trace decorator swallows the failure and the restart-host
                        // decorator asks for no retry, RespondEmail returns normally although the
                        // email call failed.
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = null;
                    shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);
            
            // The void method reports null as its result to the trace exit hook.
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
        
        /// <summary>
        /// Wraps the service call in three layers: the innermost restart-host loop repeats single
        /// attempts; when it gives up, the unauthenticated-operation loop may rerun the whole inner
        /// loop; when that gives up, the connection-issue decorator chooses between rethrowing and
        /// returning the current result.
        /// </summary>
        public OperationResult Lock(string id, string comment)
        {
            // Returned unchanged if no attempt ever assigns it and the connection-issue decorator
            // swallows the final failure.
            OperationResult result = default(OperationResult);
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { id, comment }
            };
            // Shared by all three layers; each catch overwrites it with the exception it caught,
            // so every decorator is handed the latest failure.
            Exception exception = null;
            try
            {
                // Created once per call, so the unauthenticated-operation decorator gets the same
                // context across all its passes.
                RetryContext operationUnauthenticatedRetryContext = new RetryContext();
                bool shouldRetryOperationUnauthenticated;
                do
                {
                    try
                    {
                        // Reset on each outer pass so a failure swallowed in an earlier pass does
                        // not feed this pass's decision.
                        exception = null;
                        // A new context on every outer pass, so whatever the restart-host
                        // decorator recorded on the old one is not present after an
                        // unauthenticated retry. Example: two restart-host retries, then an
                        // unauthenticated retry, and the next restart decision sees a fresh
                        // context, not the one from those two attempts.
                        RetryContext restartHostRetryContext = new RetryContext();
                        bool shouldRetryRestartHost;
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    // OnEntry fires for each innermost attempt, so a call retried
                                    // by both loops logs entry several times and exit once.
                                    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    result = CallServiceWithResult(client =>
                                    {
                                        return client.Lock(id, comment);
                                    }, null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    // Swallowing here skips both retry catches; the inner
                                    // ShouldRetry at the bottom of the loop still receives the
                                    // exception.
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                restartHostRetryContext.Exception = exception;
                                restartHostRetryContext.ExecutionResult = result;
                                // The restart-host decision comes first; only when it declines
                                // does the rethrow reach the unauthenticated-operation catch.
                                shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                                if (shouldRetryRestartHost)
                                {
                                    continue;
                                }

                                // Escapes the inner do-while and lands in the
                                // unauthenticated-operation catch below.
                                throw;
                            }

                            restartHostRetryContext.Exception = exception;
                            restartHostRetryContext.ExecutionResult = result;
                            shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                        }
                        while (shouldRetryRestartHost);
                    }
                    catch (Exception ex)
                    {
                        // Receives exceptions the restart-host loop gave up on, plus any thrown by
                        // its ShouldRetry calls.
                        exception = ex;
                        operationUnauthenticatedRetryContext.Exception = exception;
                        operationUnauthenticatedRetryContext.ExecutionResult = result;
                        // On true, continue jumps to the outer while condition, starting a new
                        // pass with a fresh restart-host context.
                        shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                        if (shouldRetryOperationUnauthenticated)
                        {
                            continue;
                        }

                        // Leaves both retry loops and reaches the connection-issue catch.
                        throw;
                    }

                    // After the inner loop exits normally, exception holds what the last innermost
                    // attempt swallowed, or null after a success, so the unauthenticated decorator
                    // can still ask for another pass.
                    operationUnauthenticatedRetryContext.Exception = exception;
                    operationUnauthenticatedRetryContext.ExecutionResult = result;
                    shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                }
                while (shouldRetryOperationUnauthenticated);
            }
            catch (Exception ex)
            {
                // Last handler: failures both retry layers declined, or that their decorators
                // threw, end up here.
                exception = ex;
                // A true answer swallows the failure and the method goes on to both exit hooks,
                // returning result as last assigned, which may be the default.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception))
                {
                    throw;
                }
            }

            // The connection-issue exit hook runs before the trace exit hook; both get the same
            // result and both are skipped when an exception is rethrown.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
        
        /// <summary>
        /// Forwards id to the service Unlock through the same three-layer wrapping as Lock; only
        /// the call and the argument list differ.
        /// </summary>
        public OperationResult Unlock(string id)
        {
            OperationResult result = default(OperationResult);
            // The id is the only captured argument, so decorators receive a one-element array.
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { id }
            };
            Exception exception = null;
            try
            {
                RetryContext operationUnauthenticatedRetryContext = new RetryContext();
                bool shouldRetryOperationUnauthenticated;
                do
                {
                    try
                    {
                        exception = null;
                        // Kept inside the outer loop as in Lock; moved outside it, restart-host
                        // state would accumulate across unauthenticated retries instead of
                        // starting over.
                        RetryContext restartHostRetryContext = new RetryContext();
                        bool shouldRetryRestartHost;
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    result = CallServiceWithResult(client =>
                                    {
                                        // The lambda captures id, so every retry sends the same
                                        // value that was recorded in MethodArguments.
                                        return client.Unlock(id);
                                    }, null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                restartHostRetryContext.Exception = exception;
                                restartHostRetryContext.ExecutionResult = result;
                                shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                                if (shouldRetryRestartHost)
                                {
                                    continue;
                                }

                                throw;
                            }

                            restartHostRetryContext.Exception = exception;
                            restartHostRetryContext.ExecutionResult = result;
                            shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                        }
                        while (shouldRetryRestartHost);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        operationUnauthenticatedRetryContext.Exception = exception;
                        operationUnauthenticatedRetryContext.ExecutionResult = result;
                        // Example: attempt one throws, OnException returns false, restart-host
                        // ShouldRetry returns false, and the rethrow lands here; this answer is
                        // true, so a new pass runs; attempt two succeeds, both ShouldRetry calls
                        // get a null Exception and return false, and both exit hooks receive
                        // attempt two's result.
                        shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                        if (shouldRetryOperationUnauthenticated)
                        {
                            continue;
                        }

                        throw;
                    }

                    operationUnauthenticatedRetryContext.Exception = exception;
                    operationUnauthenticatedRetryContext.ExecutionResult = result;
                    shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                }
                while (shouldRetryOperationUnauthenticated);
            }
            catch (Exception ex)
            {
                exception = ex;
                // If swallowed, Unlock returns the result last assigned; with no successful
                // attempt that is the default.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception))
                {
                    throw;
                }
            }

            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
        
        /// <summary>
        /// Fetches lock information for documentId through the same three-layer wrapping as Lock,
        /// carrying it in OperationResult&lt;LockInfoModel&gt;.
        /// </summary>
        public OperationResult<LockInfoModel> GetDocumentLockStatus(string documentId)
        {
            // Remains the default if every attempt fails and the connection-issue decorator
            // swallows the last failure.
            OperationResult<LockInfoModel> result = default(OperationResult<LockInfoModel>);
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId }
            };
            Exception exception = null;
            try
            {
                RetryContext operationUnauthenticatedRetryContext = new RetryContext();
                bool shouldRetryOperationUnauthenticated;
                do
                {
                    try
                    {
                        exception = null;
                        // Fresh restart-host context per unauthenticated pass, as in Lock.
                        RetryContext restartHostRetryContext = new RetryContext();
                        bool shouldRetryRestartHost;
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    result = CallServiceWithResult(client =>
                                    {
                                        // documentId is captured by the lambda and sent unchanged
                                        // on every attempt.
                                        return client.GetDocumentLockStatus(documentId);
                                    }, null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                restartHostRetryContext.Exception = exception;
                                restartHostRetryContext.ExecutionResult = result;
                                shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                                if (shouldRetryRestartHost)
                                {
                                    continue;
                                }

                                throw;
                            }

                            restartHostRetryContext.Exception = exception;
                            restartHostRetryContext.ExecutionResult = result;
                            shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                        }
                        while (shouldRetryRestartHost);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        operationUnauthenticatedRetryContext.Exception = exception;
                        // Because result is never reset, after a failure in a later pass this is
                        // the value an earlier pass assigned, not the default.
                        operationUnauthenticatedRetryContext.ExecutionResult = result;
                        shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                        if (shouldRetryOperationUnauthenticated)
                        {
                            continue;
                        }

                        throw;
                    }

                    operationUnauthenticatedRetryContext.Exception = exception;
                    operationUnauthenticatedRetryContext.ExecutionResult = result;
                    shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                }
                while (shouldRetryOperationUnauthenticated);
            }
            catch (Exception ex)
            {
                exception = ex;
                // Swallowing here turns a failed status request into a normal return of the
                // current result.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception))
                {
                    throw;
                }
            }

            // Both exit hooks see the final result in the same order as Lock: connection-issue
            // first, then trace.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
        
        /// <summary>
        /// Looks up the cabinet id for documentId through the same three-layer wrapping as Lock;
        /// the string travels inside OperationResult&lt;string&gt;.
        /// </summary>
        public OperationResult<string> GetDocumentCabinetId(string documentId)
        {
            OperationResult<string> result = default(OperationResult<string>);
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId }
            };
            Exception exception = null;
            try
            {
                RetryContext operationUnauthenticatedRetryContext = new RetryContext();
                bool shouldRetryOperationUnauthenticated;
                do
                {
                    try
                    {
                        exception = null;
                        // New restart-host context per outer pass, so restart-host retries start
                        // over after each unauthenticated retry.
                        RetryContext restartHostRetryContext = new RetryContext();
                        bool shouldRetryRestartHost;
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    result = CallServiceWithResult(client =>
                                    {
                                        // The service's own OperationResult<string> is returned as
                                        // is, without unwrapping.
                                        return client.GetDocumentCabinetId(documentId);
                                    }, null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                restartHostRetryContext.Exception = exception;
                                restartHostRetryContext.ExecutionResult = result;
                                shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                                if (shouldRetryRestartHost)
                                {
                                    continue;
                                }

                                throw;
                            }

                            restartHostRetryContext.Exception = exception;
                            restartHostRetryContext.ExecutionResult = result;
                            shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                        }
                        while (shouldRetryRestartHost);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        operationUnauthenticatedRetryContext.Exception = exception;
                        operationUnauthenticatedRetryContext.ExecutionResult = result;
                        // True here reruns the whole restart-host loop for this lookup; false
                        // hands the exception to the connection-issue decorator.
                        shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                        if (shouldRetryOperationUnauthenticated)
                        {
                            continue;
                        }

                        throw;
                    }

                    operationUnauthenticatedRetryContext.Exception = exception;
                    operationUnauthenticatedRetryContext.ExecutionResult = result;
                    shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                }
                while (shouldRetryOperationUnauthenticated);
            }
            catch (Exception ex)
            {
                exception = ex;
                // A swallowed failure returns the result last assigned, possibly the default.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception))
                {
                    throw;
                }
            }

            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
        
        /// <summary>
        /// Looks up the repository id for documentId with the same three-layer wrapping and result
        /// shape as GetDocumentCabinetId.
        /// </summary>
        public OperationResult<string> GetDocumentRepositoryId(string documentId)
        {
            OperationResult<string> result = default(OperationResult<string>);
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId }
            };
            Exception exception = null;
            try
            {
                RetryContext operationUnauthenticatedRetryContext = new RetryContext();
                bool shouldRetryOperationUnauthenticated;
                do
                {
                    try
                    {
                        exception = null;
                        // Fresh restart-host context per outer pass, matching the other wrapped
                        // lookups.
                        RetryContext restartHostRetryContext = new RetryContext();
                        bool shouldRetryRestartHost;
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    result = CallServiceWithResult(client =>
                                    {
                                        // Only this service call distinguishes the method from
                                        // GetDocumentCabinetId.
                                        return client.GetDocumentRepositoryId(documentId);
                                    }, null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                restartHostRetryContext.Exception = exception;
                                restartHostRetryContext.ExecutionResult = result;
                                shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                                if (shouldRetryRestartHost)
                                {
                                    continue;
                                }

                                throw;
                            }

                            restartHostRetryContext.Exception = exception;
                            restartHostRetryContext.ExecutionResult = result;
                            shouldRetryRestartHost = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, restartHostRetryContext);
                        }
                        while (shouldRetryRestartHost);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        operationUnauthenticatedRetryContext.Exception = exception;
                        operationUnauthenticatedRetryContext.ExecutionResult = result;
                        // Decides whether the repository lookup gets a new pass after the
                        // restart-host loop gave up.
                        shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                        if (shouldRetryOperationUnauthenticated)
                        {
                            continue;
                        }

                        throw;
                    }

                    operationUnauthenticatedRetryContext.Exception = exception;
                    operationUnauthenticatedRetryContext.ExecutionResult = result;
                    shouldRetryOperationUnauthenticated = EchoingServiceAdapter.IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, operationUnauthenticatedRetryContext);
                }
                while (shouldRetryOperationUnauthenticated);
            }
            catch (Exception ex)
            {
                exception = ex;
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception))
                {
                    throw;
                }
            }

            // Skipped, together with the trace exit hook, when the connection-issue decorator
            // rethrows.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
        
        /// <summary>
        /// Fetches document info for documentId through the single restart-host loop only, with no
        /// unauthenticated-operation or connection-issue layer, so a failure the trace and
        /// restart-host decorators decline propagates to the caller.
        /// </summary>
        public NdDocumentEchoInfo GetNdDocumentInfo(string documentId)
        {
            NdDocumentEchoInfo result = default(NdDocumentEchoInfo);
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId }
            };
            Exception exception = null;
            // One context for all attempts, as in GetWordAllowBackgroundSaving.
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        result = CallServiceWithResult(client =>
                        {
                            // The captured documentId is resent unchanged on each attempt.
                            return client.GetNdDocumentInfo(documentId);
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    // Without the connection-issue layer, a false answer here is the last chance
                    // to avoid the exception reaching the caller.
                    shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);
            
            // Runs only after the loop finishes without an escaping exception.
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
        
        /// <summary>
        /// Reads the connection state through the single restart-host loop, like GetNdDocumentInfo,
        /// with no unauthenticated-operation or connection-issue handling.
        /// </summary>
        public ConnectionToZentaNorState GetConnectionToZentaNorState()
        {
            // Returned as the type's default if a failure is swallowed before any attempt assigns
            // a value.
            ConnectionToZentaNorState result = default(ConnectionToZentaNorState);
            CallInformation callInformation = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            Exception exception = null;
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        // The lambda calls the parameterless service method; the empty
                        // MethodArguments array matches it.
                        result = CallServiceWithResult(client =>
                        {
                            return client.GetConnectionToZentaNorState();
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    // Same decision as the other single-loop methods: true starts another attempt
                    // through continue, false rethrows to the caller.
                    shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                // A true answer after a successful read repeats the call, and the later value
                // replaces the earlier one.
                shouldRetry = EchoingServiceAdapter.IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);
            
            // Reports the final state once, after the retry loop has ended.
            EchoingServiceAdapter.ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            
            return result;
        }
    }
}

/*
 * Each public method here forwards one call to the remote client and surrounds it with the same
 * layered decorator pipeline. The arguments are captured once into a CallInformation that every
 * decorator receives. Inside, the trace decorator brackets each real attempt. A restart-host loop
 * repeats attempts, and an outer unauthenticated loop repeats the whole restart loop. A final
 * connection-issue handler decides whether a failure that escapes both loops reaches the caller.
 * The result variable and callException are the state shared between layers, and the exit hooks
 * run once at the end. UpdateRecentLocation is the exception to this shape, with only the trace
 * decorator and a single restart-host loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        #region Public Members

        /// <inheritdoc cref="INdFileExplorerAdapter.GetVersionsList" />
        public OperationResult<NdVersionList> GetVersionsList(string documentId
            , string operationId = null)
        {
            // Starts as default and is overwritten only when a service call returns. If every
            // attempt fails and the connection-issue handler absorbs the exception, the caller
            // gets this default. After a retry it still holds what an earlier attempt returned,
            // and that stale value is what the retry contexts see.
            var result = default(OperationResult<NdVersionList>);


            // Bundles this instance, the reflected method and the argument values in declaration
            // order. This one object is passed to every decorator call below, so each hook can
            // identify the operation and its inputs.
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId, operationId }
            };

            // This single slot is how each layer reports a failure to the next decision point. It
            // is cleared at the start of every pass so that an exception from an earlier attempt
            // is not reported against a later success.
            Exception callException = null;

            // Anything the retry layers rethrow lands in the catch at the bottom, where the
            // connection-issue decorator makes the final decision.
            try
            {
                // Created once outside the loop, so the unauthenticated decorator is handed the
                // same context object on every pass of the outer loop.
                var retryContext = new RetryContext();
                bool shouldRetry;

                // One pass of this loop runs the whole restart-host loop below. The
                // unauthenticated decorator then decides whether to run it again.
                do
                {
                    try
                    {
                        callException = null;
                        // A new context is created for each outer pass, so anything the restart
                        // decorator keeps on it does not carry over from one unauthenticated retry
                        // to the next.
                        var unauthorizedRetryContext = new RetryContext();
                        bool shouldRestart;

                        // Each pass of this loop is one real service attempt, repeated for as long
                        // as the restart-host decorator asks for it.
                        do
                        {
                            try
                            {
                                callException = null;

                                try
                                {
                                    // OnEntry fires on every attempt, including retries, while
                                    // OnExit fires only once at the end. A call attempted three
                                    // times therefore traces three entries and one exit.
                                    ITraceLogCallDecorator.Value.OnEntry(callInfo);

                                    // The lambda captures the arguments, so every attempt sends
                                    // the same values. The operationId is also forwarded as the
                                    // second argument to CallServiceWithResult.
                                    result = CallServiceWithResult(client => client.GetVersionsList(documentId
                                            , operationId)
                                        , operationId);
                                }
                                catch (Exception exception)
                                {
                                    callException = exception;

                                    // If the trace decorator returns true, the exception is
                                    // swallowed here and callException stays set. The restart
                                    // decorator after this try then sees that exception as data
                                    // rather than as a thrown one. If it returns false, the
                                    // exception is rethrown into the restart-host catch.
                                    if (!ITraceLogCallDecorator.Value.OnException(callInfo, callException))
                                    {
                                        // The bare throw keeps the original stack trace for the
                                        // layers above.
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                callException = exception;

                                unauthorizedRetryContext.Exception = callException;
                                unauthorizedRetryContext.ExecutionResult = result;
                                // If this returns true, continue jumps to the while test, which
                                // sees shouldRestart as true and starts another attempt. If it
                                // returns false, the exception is rethrown to the unauthenticated
                                // layer.
                                shouldRestart = IRestartHostDecorator.Value.ShouldRetry(callInfo, unauthorizedRetryContext);
                                if (shouldRestart)
                                {
                                    continue;
                                }

                                throw;
                            }

                            // Reached after a successful attempt or after one whose exception the
                            // trace decorator swallowed. The restart decorator is asked even on
                            // success, with Exception null, so it can still request another
                            // attempt based on the result.
                            unauthorizedRetryContext.Exception = callException;
                            unauthorizedRetryContext.ExecutionResult = result;
                            shouldRestart = IRestartHostDecorator.Value.ShouldRetry(callInfo, unauthorizedRetryContext);
                        }
                        while (shouldRestart);
                    }
                    catch (Exception exception)
                    {
                        callException = exception;

                        retryContext.Exception = callException;
                        retryContext.ExecutionResult = result;
                        // The same pattern one level up. True restarts the outer loop with a fresh
                        // restart context and a fresh attempt, and false rethrows to the
                        // connection-issue handler.
                        shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInfo, retryContext);
                        if (shouldRetry)
                        {
                            continue;
                        }

                        throw;
                    }

                    // Reached when the restart loop ended without throwing. callException may
                    // still hold an exception that the trace decorator swallowed on the final
                    // attempt, and the unauthenticated decorator sees that exception here.
                    retryContext.Exception = callException;
                    retryContext.ExecutionResult = result;
                    shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInfo, retryContext);
                }
                while (shouldRetry);
            }
            catch (Exception exception)
            {
                callException = exception;

                // True swallows the failure, so the method returns normally with result at its
                // default or last value. False rethrows to the caller, and in that case neither
                // exit hook runs.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInfo, callException))
                {
                    throw;
                }
            }

            // Both exit hooks run once, connection-issue first and trace second. They run on
            // success and on an absorbed failure, and receive the same value that is returned.
            IOperationConnectionIssueDecorator.Value.OnExit(callInfo, result);
            ITraceLogCallDecorator.Value.OnExit(callInfo, result);
            return result;
        }



        /// <inheritdoc cref="INdFileExplorerAdapter.GetVersionInfo" />
        public OperationResult<NdVersionInformation> GetVersionInfo(string documentId
            , int versionNumber
            , bool clearCache = false)
        {
            // Follows the same pipeline as GetVersionsList, so the same rules apply: the result
            // stays default until a call returns, and it keeps its last value across retries.
            var result = default(OperationResult<NdVersionInformation>);

            // Although named with a discard-style identifier, this is an ordinary local that is
            // passed to every decorator. Its argument array holds all three inputs, so hooks can
            // tell apart calls for different versions.
            var _ = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId, versionNumber, clearCache }
            };

            Exception callException = null;

            try
            {
                var retryContext = new RetryContext();
                bool shouldRetry;

                do
                {
                    try
                    {
                        callException = null;
                        var unauthorizedRetryContext = new RetryContext();
                        bool shouldRestart;

                        do
                        {
                            try
                            {
                                callException = null;

                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(_);

                                    // Unlike GetVersionsList, null is passed as the second
                                    // argument to CallServiceWithResult, because this method takes
                                    // no operation id.
                                    result = CallServiceWithResult(client => client.GetVersionInfo(documentId
                                            , versionNumber
                                            , clearCache)
                                        , null);
                                }
                                catch (Exception exception)
                                {
                                    callException = exception;

                                    // A swallowed exception leaves callException set, so the
                                    // restart decorator below still sees the failure.
                                    if (!ITraceLogCallDecorator.Value.OnException(_, callException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                callException = exception;

                                unauthorizedRetryContext.Exception = callException;
                                unauthorizedRetryContext.ExecutionResult = result;
                                // Receives the context with the thrown exception and the current
                                // result, which is default unless an earlier attempt returned.
                                shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                                if (shouldRestart)
                                {
                                    continue;
                                }

                                throw;
                            }

                            unauthorizedRetryContext.Exception = callException;
                            unauthorizedRetryContext.ExecutionResult = result;
                            // Worked trace: the first attempt throws, the trace decorator
                            // rethrows, and the restart decorator answers true. The second attempt
                            // returns a value, and here the restart decorator answers false with
                            // Exception null. The unauthenticated decorator below then answers
                            // false, OnExit runs once, and the second attempt's result is
                            // returned.
                            shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                        }
                        while (shouldRestart);
                    }
                    catch (Exception exception)
                    {
                        callException = exception;

                        retryContext.Exception = callException;
                        retryContext.ExecutionResult = result;
                        shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                        if (shouldRetry)
                        {
                            continue;
                        }

                        throw;
                    }

                    retryContext.Exception = callException;
                    retryContext.ExecutionResult = result;
                    // This is asked on every outer pass, including successful ones, so the
                    // unauthenticated decorator alone decides whether a finished restart loop is
                    // repeated.
                    shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                }
                while (shouldRetry);
            }
            catch (Exception exception)
            {
                callException = exception;

                // If the decorator absorbs the exception, the caller gets the default result
                // instead of an exception.
                if (!IOperationConnectionIssueDecorator.Value.OnException(_, callException))
                {
                    throw;
                }
            }

            IOperationConnectionIssueDecorator.Value.OnExit(_, result);
            ITraceLogCallDecorator.Value.OnExit(_, result);
            return result;
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.UpdateRecentLocation" />
        public void UpdateRecentLocation(RecentLocationStorageInfo item, string operationId = null)
        {
            // A void operation with a shorter pipeline. A single loop is driven by the
            // restart-host decorator, with no unauthenticated layer and no connection-issue
            // handler, so any exception the restart decorator declines to retry reaches the
            // caller.
            var _ = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { item, operationId }
            };

            Exception callException = null;
            // This one context is reused for every pass of the only retry loop.
            var retryContext = new RetryContext();
            bool shouldRetry;

            do
            {
                try
                {
                    callException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(_);

                        // CallService returns nothing, and operationId is forwarded as the second
                        // argument, as in GetVersionsList.
                        CallService(client => client.UpdateRecentLocation(item, operationId), operationId);
                    }
                    catch (Exception exception)
                    {
                        callException = exception;

                        // If the trace decorator swallows the exception, callException stays set
                        // and is passed to the restart decorator below instead of being thrown.
                        if (!ITraceLogCallDecorator.Value.OnException(_, callException))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    callException = exception;

                    retryContext.Exception = callException;
                    // There is no return value, so ExecutionResult is null on every pass and the
                    // restart decorator can judge only by the exception.
                    retryContext.ExecutionResult = null;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = callException;
                retryContext.ExecutionResult = null;
                // Also asked after a successful call, so the restart decorator can repeat an
                // attempt even when nothing was thrown.
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_, retryContext);
            }
            while (shouldRetry);

            // Reached only when the loop ends without throwing. Null stands in the exit hook for
            // the absent result, and there is no connection-issue OnExit here.
            ITraceLogCallDecorator.Value.OnExit(_, null);
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetRecentLocations" />
        public OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations()
        {
            // Uses the full nested pipeline of GetVersionsList for a call that takes no inputs.
            var result = default(OperationResult<List<RecentLocationStorageInfo>>);

            var _ = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0]
            };

            Exception callException = null;

            try
            {
                var retryContext = new RetryContext();
                bool shouldRetry;

                do
                {
                    try
                    {
                        callException = null;
                        var unauthorizedRetryContext = new RetryContext();
                        bool shouldRestart;
                        do
                        {
                            try
                            {
                                callException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(_);

                                    // Null is passed as the second argument, since no operation id
                                    // exists for this call.
                                    result = CallServiceWithResult(client => client.GetRecentLocations(), null);
                                }
                                catch (Exception exception)
                                {
                                    callException = exception;

                                    if (!ITraceLogCallDecorator.Value.OnException(_, callException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                callException = exception;

                                unauthorizedRetryContext.Exception = callException;
                                unauthorizedRetryContext.ExecutionResult = result;
                                // The context carries the current result, which is default until
                                // one attempt has returned a list.
                                shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                                if (shouldRestart)
                                {
                                    continue;
                                }

                                throw;
                            }

                            unauthorizedRetryContext.Exception = callException;
                            unauthorizedRetryContext.ExecutionResult = result;
                            shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                        }
                        while (shouldRestart);
                    }
                    catch (Exception exception)
                    {
                        callException = exception;

                        retryContext.Exception = callException;
                        retryContext.ExecutionResult = result;
                        shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                        if (shouldRetry)
                        {
                            continue;
                        }

                        throw;
                    }

                    retryContext.Exception = callException;
                    retryContext.ExecutionResult = result;
                    // The context carries whatever list the last successful attempt produced.
                    shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                }
                while (shouldRetry);
            }
            catch (Exception exception)
            {
                callException = exception;

                // If the decorator absorbs the exception, the caller gets the default result and
                // must handle it instead of an exception.
                if (!IOperationConnectionIssueDecorator.Value.OnException(_, callException))
                {
                    throw;
                }
            }

            IOperationConnectionIssueDecorator.Value.OnExit(_, result);
            ITraceLogCallDecorator.Value.OnExit(_, result);
            return result;
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetSuggestiveRecentLocationsForEmailAddress" />
        public OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress)
        {
            // retVal plays the role that result plays in the other methods. It stays default until
            // a call returns, and it is the value every context and exit hook receives.
            var retVal = default(OperationResult<List<RecentLocationStorageInfo>>);

            var _ = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { emailAddress }
            };

            Exception callException = null;

            try
            {
                var retryContext = new RetryContext();
                bool shouldRetry;

                do
                {
                    try
                    {
                        callException = null;
                        var unauthorizedRetryContext = new RetryContext();
                        bool shouldRestart;
                        do
                        {
                            try
                            {
                                callException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(_);

                                    // The email address is captured by the lambda and sent
                                    // unchanged on each attempt. Null is passed as the second
                                    // argument.
                                    retVal = CallServiceWithResult(client => client.GetSuggestiveRecentLocationsForEmailAddress(emailAddress), null);
                                }
                                catch (Exception exception)
                                {
                                    callException = exception;

                                    if (!ITraceLogCallDecorator.Value.OnException(_, callException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                callException = exception;

                                unauthorizedRetryContext.Exception = callException;
                                unauthorizedRetryContext.ExecutionResult = retVal;
                                // A true answer restarts from OnEntry, so the trace records
                                // another entry for the same email address.
                                shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                                if (shouldRestart)
                                {
                                    continue;
                                }

                                throw;
                            }

                            unauthorizedRetryContext.Exception = callException;
                            unauthorizedRetryContext.ExecutionResult = retVal;
                            shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                        }
                        while (shouldRestart);
                    }
                    catch (Exception exception)
                    {
                        callException = exception;

                        retryContext.Exception = callException;
                        retryContext.ExecutionResult = retVal;
                        // The unauthenticated decision also sees retVal, which may be a list from
                        // an earlier attempt even though this pass threw.
                        shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                        if (shouldRetry)
                        {
                            continue;
                        }

                        throw;
                    }

                    retryContext.Exception = callException;
                    retryContext.ExecutionResult = retVal;
                    shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                }
                while (shouldRetry);
            }
            catch (Exception exception)
            {
                callException = exception;

                if (!IOperationConnectionIssueDecorator.Value.OnException(_, callException))
                {
                    throw;
                }
            }

            // Connection-issue OnExit runs before trace OnExit, matching the order used in every
            // other method here.
            IOperationConnectionIssueDecorator.Value.OnExit(_, retVal);
            ITraceLogCallDecorator.Value.OnExit(_, retVal);
            return retVal;
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetLocationRetainedAttributes" />
        public OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId)
        {
            // The same layered retry pipeline, applied to a call with two string inputs.
            var result = default(OperationResult<NdProfileTemplate>);

            var _ = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { emailAddress, locationId }
            };

            Exception callException = null;

            try
            {
                var retryContext = new RetryContext();
                bool shouldRetry;

                do
                {
                    try
                    {
                        callException = null;
                        var unauthorizedRetryContext = new RetryContext();
                        bool shouldRestart;
                        do
                        {
                            try
                            {
                                callException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(_);

                                    // Both arguments are captured by the lambda and reused on
                                    // every attempt. Null is passed as the second argument to
                                    // CallServiceWithResult.
                                    result = CallServiceWithResult(client => client.GetLocationRetainedAttributes(emailAddress, locationId), null);
                                }
                                catch (Exception exception)
                                {
                                    callException = exception;

                                    if (!ITraceLogCallDecorator.Value.OnException(_, callException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                callException = exception;

                                unauthorizedRetryContext.Exception = callException;
                                unauthorizedRetryContext.ExecutionResult = result;
                                // Restart decisions see the exception together with whatever
                                // result is currently held.
                                shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                                if (shouldRestart)
                                {
                                    continue;
                                }

                                throw;
                            }

                            unauthorizedRetryContext.Exception = callException;
                            unauthorizedRetryContext.ExecutionResult = result;
                            shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                        }
                        while (shouldRestart);
                    }
                    catch (Exception exception)
                    {
                        callException = exception;

                        retryContext.Exception = callException;
                        retryContext.ExecutionResult = result;
                        shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                        if (shouldRetry)
                        {
                            continue;
                        }

                        throw;
                    }

                    retryContext.Exception = callException;
                    retryContext.ExecutionResult = result;

                    // Asked whether or not the last restart loop saw an exception, because
                    // callException is whatever the final attempt left in it.
                    shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                }
                while (shouldRetry);
            }
            catch (Exception exception)
            {
                callException = exception;

                // If this returns true, the caller gets the current result without an exception,
                // and both exit hooks still run.
                if (!IOperationConnectionIssueDecorator.Value.OnException(_, callException))
                {
                    throw;
                }
            }

            IOperationConnectionIssueDecorator.Value.OnExit(_, result);
            ITraceLogCallDecorator.Value.OnExit(_, result);
            return result;
        }

        /// <inheritdoc cref="INdFileExplorerAdapter.GetLastSuggestedWorkspace" />
        public OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress
            , List<ProfileAttributeValue> workspaceAttributes
            , string cabinetId)
        {
            // The same pipeline applied to a call whose result is a single stored location, not a
            // list.
            var result = default(OperationResult<RecentLocationStorageInfo>);

            // The attribute list is recorded alongside the other arguments, so hooks see all three
            // inputs in their declared order.
            var _ = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { emailAddress, workspaceAttributes, cabinetId }
            };

            Exception callException = null;

            try
            {
                var retryContext = new RetryContext();
                bool shouldRetry;

                do
                {
                    try
                    {
                        callException = null;
                        var unauthorizedRetryContext = new RetryContext();
                        bool shouldRestart;

                        do
                        {
                            try
                            {
                                callException = null;

                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(_);

                                    // The same workspaceAttributes list is handed to every
                                    // attempt. Null is passed as the second argument to
                                    // CallServiceWithResult.
                                    result = CallServiceWithResult(client => client.GetLastSuggestedWorkspace(emailAddress
                                            , workspaceAttributes
                                            , cabinetId)
                                        , null);
                                }
                                catch (Exception exception)
                                {
                                    callException = exception;

                                    if (!ITraceLogCallDecorator.Value.OnException(_, callException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                callException = exception;

                                unauthorizedRetryContext.Exception = callException;
                                unauthorizedRetryContext.ExecutionResult = result;
                                // A true answer repeats the whole attempt, including a second
                                // OnEntry, before the unauthenticated layer is consulted.
                                shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                                if (shouldRestart)
                                {
                                    continue;
                                }

                                throw;
                            }

                            unauthorizedRetryContext.Exception = callException;
                            unauthorizedRetryContext.ExecutionResult = result;
                            shouldRestart = IRestartHostDecorator.Value.ShouldRetry(_, unauthorizedRetryContext);
                        }
                        while (shouldRestart);
                    }
                    catch (Exception exception)
                    {
                        callException = exception;

                        retryContext.Exception = callException;
                        retryContext.ExecutionResult = result;
                        shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                        if (shouldRetry)
                        {
                            continue;
                        }

                        throw;
                    }

                    retryContext.Exception = callException;
                    retryContext.ExecutionResult = result;
                    // False here ends the outer loop, and control goes on to the exit hooks with
                    // the current result.
                    shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(_, retryContext);
                }
                while (shouldRetry);
            }
            catch (Exception exception)
            {
                callException = exception;

                // False rethrows to the caller without running either exit hook.
                if (!IOperationConnectionIssueDecorator.Value.OnException(_, callException))
                {
                    throw;
                }
            }

            // Both hooks receive the same result that is returned, whether a call returned it or
            // it is still default after an absorbed failure.
            IOperationConnectionIssueDecorator.Value.OnExit(_, result);
            ITraceLogCallDecorator.Value.OnExit(_, result);
            return result;
        }




        #endregion
    }
}

/*
 * Forwards file-explorer search and lookup queries to a service client reached through
 * CallServiceWithResult, wrapping every call in the same layered retry and hook sequence. Each
 * method describes itself and its arguments in a CallInformation, then runs the client call inside
 * an inner loop driven by IRestartHostDecorator. That loop sits inside an outer loop driven by
 * IOperationUnauthenticatedDecorator, and both sit inside a handler owned by
 * IOperationConnectionIssueDecorator. ITraceLogCallDecorator is told about every attempt and every
 * failure, while both exit hooks run once, and only when the method returns instead of throwing.
 * The methods keep their result and retry contexts in locals and share only the decorators and the
 * base class.
 */
namespace ZentaNor.Client.AddIn.Dal
{
    using DecoratorAddin.Decorators;
    using ZentaNor.Client.AddIn.Dal.EchoingService;
    using ZentaNor.Client.Common;
    using ZentaNor.Client.Common.Contracts.Infrastructure;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Client.Common.Contracts.Models.Search;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Rest.Contracts.Enums.V1;
    using ZentaNor.Rest.Contracts.Models;
    using SimpleInjector;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Runs a search through the client's Search with all arguments passed unchanged, and
        /// returns the client's result. If the connection-issue decorator swallows a final failure,
        /// it returns null or the result of an earlier attempt.
        /// </summary>
        public OperationResult<Tuple<string, List<StorageItemInfo>>> Search(SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skipToken, string operationId)
        {
            // Starts as null and is never reset between attempts. A failed retry therefore still
            // reports, and may finally return, the result produced by an earlier attempt.
            OperationResult<Tuple<string, List<StorageItemInfo>>> executionResult = default;
            // Built once and passed to every decorator call, so all hooks and retry decisions see
            // the same method and argument array. The arguments are boxed in the method's own
            // parameter order.
            CallInformation methodInfo = new CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { searchRequest, foldersOnly, documentTypeFilter, loadEmailAttributes, sortingInfo, skipToken, operationId },
            };
            // Declared outside every try so that each catch and each success path can record the
            // failure, or null, in the retry contexts.
            Exception exception;
            try
            {
                // A new restart context is created on each pass of the outer loop. Restart
                // decisions therefore see only the attempts made since the last re-authentication
                // retry.
                RetryContext restartContext;
                bool restart;
                // Created once, before the outer loop, so the re-authentication decorator receives
                // the same context object on every pass and can see it carry over.
                RetryContext context = new RetryContext();
                bool reauthenticate;
                do
                {
                    try
                    {
                        // Cleared on each outer pass so that a stale failure from a previous pass
                        // is not reported after a later success.
                        exception = null;
                        restartContext = new RetryContext();
                        do
                        {
                            try
                            {
                                // Cleared again on each attempt. Without this, a successful retry
                                // would pass the previous attempt's exception to ShouldRetry at
                                // the end of the inner loop.
                                exception = null;
                                try
                                {
                                    // Runs on every attempt, so a call retried twice produces
                                    // three entries but only one exit.
                                    ITraceLogCallDecorator.Value.OnEntry(methodInfo);
                                    // The base class supplies the client and receives operationId
                                    // alongside the delegate. Whatever the delegate returns
                                    // becomes the result of this attempt.
                                    executionResult = CallServiceWithResult<OperationResult<Tuple<string, List<StorageItemInfo>>>>(client =>
                                    {
                                        return client.Search(searchRequest, foldersOnly, documentTypeFilter, loadEmailAttributes, sortingInfo, skipToken, operationId);
                                    }, operationId);
                                }
                                catch (Exception e)
                                {
                                    // If the trace decorator returns true, the exception is
                                    // swallowed here but stays recorded. Control then falls
                                    // through to the restart check below with the exception still
                                    // set.
                                    exception = e;
                                    if (!ITraceLogCallDecorator.Value.OnException(methodInfo, exception))
                                    {
                                        // Rethrows the original exception, stack trace kept, into
                                        // the restart handler just below.
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Reached only when the trace decorator declined the failure. The
                                // restart decorator then decides between another attempt and
                                // escalation.
                                exception = e;
                                restartContext.Exception = exception;
                                restartContext.ExecutionResult = executionResult;
                                // Receives the failure together with whatever result an earlier
                                // attempt left behind.
                                restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                                if (restart)
                                {
                                    // Inside a do-while, continue jumps to the loop condition.
                                    // Because restart is true, a new attempt starts, beginning
                                    // with another OnEntry.
                                    continue;
                                }
                                // Escalates to the re-authentication layer, which sees the failure
                                // only after the restart decorator has given up.
                                throw;
                            }
                            // Reached after a success, or after a failure the trace decorator
                            // swallowed. Example: the first attempt throws, OnException returns
                            // false, and ShouldRetry returns true. The second attempt succeeds, so
                            // here Exception is null and ExecutionResult holds the new value. The
                            // decorator is asked once more, and a false answer ends the inner
                            // loop.
                            restartContext.Exception = exception;
                            restartContext.ExecutionResult = executionResult;
                            // The restart decorator is also consulted on success, so it can
                            // request another attempt based only on the returned value.
                            restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                        }
                        while (restart);
                    }
                    catch (Exception e)
                    {
                        // Failures arrive here only after the inner restart loop has rethrown
                        // them.
                        exception = e;
                        context.Exception = exception;
                        context.ExecutionResult = executionResult;
                        // Decides whether to run the whole inner restart loop again. A new restart
                        // context is created for that pass, but this context is kept.
                        reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                        if (reauthenticate)
                        {
                            // As in the inner loop, continue reaches the while condition with
                            // reauthenticate true, so another full pass begins.
                            continue;
                        }
                        // Passes the failure to the outermost handler, which gives the
                        // connection-issue decorator the last word.
                        throw;
                    }
                    // On the normal path the re-authentication decorator is asked again with the
                    // final exception, null after a clean success, and the current result.
                    context.Exception = exception;
                    context.ExecutionResult = executionResult;
                    // Returning true here repeats the whole call even though no exception was
                    // thrown.
                    reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                }
                while (reauthenticate);
            }
            catch (Exception e)
            {
                // Catches every failure that no retry layer handled, including a throw from a
                // decorator itself.
                exception = e;
                // A true result swallows the failure. The method then reaches the exit hooks and
                // returns the current result, which may be null, instead of throwing.
                if (!IOperationConnectionIssueDecorator.Value.OnException(methodInfo, exception))
                {
                    throw;
                }
            }
            // The connection-issue exit hook runs before the trace exit hook. Neither runs when an
            // exception propagates out of the method.
            IOperationConnectionIssueDecorator.Value.OnExit(methodInfo, executionResult);
            ITraceLogCallDecorator.Value.OnExit(methodInfo, executionResult);
            // The caller must handle a null result whenever a failure was swallowed before any
            // attempt produced a value.
            return executionResult;
        }

        /// <summary>
        /// Asks the client for search information about the sub-containers of a container. It uses
        /// the same retry layers and hooks as Search, with the container id and operation id
        /// recorded as the call's arguments.
        /// </summary>
        public OperationResult<SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId = null)
        {
            OperationResult<SubContainersSearchInfo> executionResult = default;
            CallInformation methodInfo = new CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { containerId, operationId },
            };
            Exception exception;
            try
            {
                RetryContext restartContext;
                bool restart;
                // Kept across re-authentication passes, while the restart context just below is
                // renewed on each pass.
                RetryContext context = new RetryContext();
                bool reauthenticate;
                do
                {
                    try
                    {
                        exception = null;
                        restartContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(methodInfo);
                                    // Passes operationId on to the base class. When the caller
                                    // omits it, the default null is passed.
                                    executionResult = CallServiceWithResult<OperationResult<SubContainersSearchInfo>>(client =>
                                    {
                                        return client.GetSubContainersSearchInfo(containerId, operationId);
                                    }, operationId);
                                }
                                catch (Exception e)
                                {
                                    exception = e;
                                    if (!ITraceLogCallDecorator.Value.OnException(methodInfo, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                exception = e;
                                restartContext.Exception = exception;
                                restartContext.ExecutionResult = executionResult;
                                // As in Search, a true answer leads to another attempt and a false
                                // answer escalates the failure to the re-authentication layer.
                                restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                                if (restart)
                                {
                                    continue;
                                }
                                throw;
                            }
                            restartContext.Exception = exception;
                            restartContext.ExecutionResult = executionResult;
                            restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                        }
                        while (restart);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        context.Exception = exception;
                        context.ExecutionResult = executionResult;
                        reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                        if (reauthenticate)
                        {
                            continue;
                        }
                        throw;
                    }
                    context.Exception = exception;
                    context.ExecutionResult = executionResult;
                    reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                }
                while (reauthenticate);
            }
            catch (Exception e)
            {
                exception = e;
                // Swallowing here means the method returns null, or an earlier result, instead of
                // an exception.
                if (!IOperationConnectionIssueDecorator.Value.OnException(methodInfo, exception))
                {
                    throw;
                }
            }
            IOperationConnectionIssueDecorator.Value.OnExit(methodInfo, executionResult);
            ITraceLogCallDecorator.Value.OnExit(methodInfo, executionResult);
            // Both exit hooks have already run by this point, once each, regardless of how many
            // attempts were made.
            return executionResult;
        }

        /// <summary>
        /// Asks the client which cabinet holds the given item, using the same layered retries. It
        /// takes no operation id.
        /// </summary>
        public OperationResult<CabinetInfo> GetItemCabinet(StorageItemInfo model)
        {
            OperationResult<CabinetInfo> executionResult = default;
            CallInformation methodInfo = new CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { model },
            };
            Exception exception;
            try
            {
                RetryContext restartContext;
                bool restart;
                RetryContext context = new RetryContext();
                bool reauthenticate;
                do
                {
                    try
                    {
                        exception = null;
                        restartContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(methodInfo);
                                    // The operation id passed to the base class is null, because
                                    // this method has none to forward.
                                    executionResult = CallServiceWithResult<OperationResult<CabinetInfo>>(client =>
                                    {
                                        // The model object is handed to the client as is. The same
                                        // reference is also stored in the call's argument array
                                        // for the decorators.
                                        return client.GetItemCabinet(model);
                                    }, null);
                                }
                                catch (Exception e)
                                {
                                    exception = e;
                                    if (!ITraceLogCallDecorator.Value.OnException(methodInfo, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                exception = e;
                                restartContext.Exception = exception;
                                restartContext.ExecutionResult = executionResult;
                                // Gets a fresh context on each outer pass, so earlier passes'
                                // failures are not visible here.
                                restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                                if (restart)
                                {
                                    continue;
                                }
                                throw;
                            }
                            restartContext.Exception = exception;
                            restartContext.ExecutionResult = executionResult;
                            restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                        }
                        while (restart);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        context.Exception = exception;
                        context.ExecutionResult = executionResult;
                        reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                        if (reauthenticate)
                        {
                            continue;
                        }
                        throw;
                    }
                    context.Exception = exception;
                    context.ExecutionResult = executionResult;
                    // Also consulted after a success, so it alone can request one more full pass.
                    reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                }
                while (reauthenticate);
            }
            catch (Exception e)
            {
                exception = e;
                if (!IOperationConnectionIssueDecorator.Value.OnException(methodInfo, exception))
                {
                    throw;
                }
            }
            IOperationConnectionIssueDecorator.Value.OnExit(methodInfo, executionResult);
            ITraceLogCallDecorator.Value.OnExit(methodInfo, executionResult);
            // Returns the client's cabinet result, or whatever the swallowed-failure path left,
            // possibly null.
            return executionResult;
        }

        /// <summary>
        /// Fetches one page of lookup items for an attribute by calling the client's
        /// GetLookupsByPage. This overload is told apart from the other GetLookups by its page
        /// parameter, which is also what GetCurrentMethod records for the decorators.
        /// </summary>
        public OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null)
        {
            OperationResult<List<LookupItem>> executionResult = default;
            CallInformation methodInfo = new CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { repositoryId, attributeId, parentAttributeValue, filter, page, orderBy, includeClosedItems, operationId },
            };
            Exception exception;
            try
            {
                RetryContext restartContext;
                bool restart;
                RetryContext context = new RetryContext();
                bool reauthenticate;
                do
                {
                    try
                    {
                        exception = null;
                        restartContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(methodInfo);
                                    executionResult = CallServiceWithResult<OperationResult<List<LookupItem>>>(client =>
                                    {
                                        // The client's paged call takes the same argument order as
                                        // this method, so the values map one to one.
                                        return client.GetLookupsByPage(repositoryId, attributeId, parentAttributeValue, filter, page, orderBy, includeClosedItems, operationId);
                                    }, operationId);
                                }
                                catch (Exception e)
                                {
                                    exception = e;
                                    if (!ITraceLogCallDecorator.Value.OnException(methodInfo, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                exception = e;
                                restartContext.Exception = exception;
                                restartContext.ExecutionResult = executionResult;
                                restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                                if (restart)
                                {
                                    continue;
                                }
                                // Escalates once the restart decorator declines a further attempt.
                                throw;
                            }
                            restartContext.Exception = exception;
                            restartContext.ExecutionResult = executionResult;
                            restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                        }
                        while (restart);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        context.Exception = exception;
                        context.ExecutionResult = executionResult;
                        reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                        if (reauthenticate)
                        {
                            continue;
                        }
                        throw;
                    }
                    context.Exception = exception;
                    context.ExecutionResult = executionResult;
                    // On the normal path this decides whether to repeat everything, with Exception
                    // null if the last attempt succeeded.
                    reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                }
                while (reauthenticate);
            }
            catch (Exception e)
            {
                exception = e;
                if (!IOperationConnectionIssueDecorator.Value.OnException(methodInfo, exception))
                {
                    throw;
                }
            }
            IOperationConnectionIssueDecorator.Value.OnExit(methodInfo, executionResult);
            ITraceLogCallDecorator.Value.OnExit(methodInfo, executionResult);
            // The returned list is the client's own result, or null or an earlier page result
            // after a swallowed failure.
            return executionResult;
        }

        /// <summary>
        /// Fetches lookup items without paging, passing lookupCount to the client's GetLookups. The
        /// defaults are no ordering, a count of zero, closed items excluded and no operation id.
        /// </summary>
        public OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, NdLookupOrderByType? orderBy = null, int lookupCount = 0, bool includeClosedItems = false, string operationId = null)
        {
            OperationResult<List<LookupItem>> executionResult = default;
            CallInformation methodInfo = new CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { repositoryId, attributeId, parentAttributeValue, filter, orderBy, lookupCount, includeClosedItems, operationId },
            };
            Exception exception;
            try
            {
                RetryContext restartContext;
                bool restart;
                RetryContext context = new RetryContext();
                bool reauthenticate;
                do
                {
                    try
                    {
                        exception = null;
                        restartContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(methodInfo);
                                    executionResult = CallServiceWithResult<OperationResult<List<LookupItem>>>(client =>
                                    {
                                        // The client's GetLookups takes lookupCount before
                                        // orderBy, so the two arguments change places relative to
                                        // this method's signature. Any edit here must keep that
                                        // order.
                                        return client.GetLookups(repositoryId, attributeId, parentAttributeValue, filter, lookupCount, orderBy, includeClosedItems, operationId);
                                    }, operationId);
                                }
                                catch (Exception e)
                                {
                                    exception = e;
                                    if (!ITraceLogCallDecorator.Value.OnException(methodInfo, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                exception = e;
                                restartContext.Exception = exception;
                                restartContext.ExecutionResult = executionResult;
                                // The restart decision sees the failure and any result left by an
                                // earlier attempt of this call.
                                restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                                if (restart)
                                {
                                    continue;
                                }
                                throw;
                            }
                            restartContext.Exception = exception;
                            restartContext.ExecutionResult = executionResult;
                            restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                        }
                        while (restart);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        context.Exception = exception;
                        context.ExecutionResult = executionResult;
                        reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                        if (reauthenticate)
                        {
                            continue;
                        }
                        throw;
                    }
                    context.Exception = exception;
                    context.ExecutionResult = executionResult;
                    // A true answer here repeats the whole call, including a new restart context
                    // and another OnEntry.
                    reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                }
                while (reauthenticate);
            }
            catch (Exception e)
            {
                exception = e;
                if (!IOperationConnectionIssueDecorator.Value.OnException(methodInfo, exception))
                {
                    throw;
                }
            }
            IOperationConnectionIssueDecorator.Value.OnExit(methodInfo, executionResult);
            ITraceLogCallDecorator.Value.OnExit(methodInfo, executionResult);
            // Exit hooks run once before this return, never after a thrown exception.
            return executionResult;
        }

        /// <summary>
        /// Resolves a single lookup item for an attribute value, with the parent value as extra
        /// input. It uses the same retry layers as the list lookups.
        /// </summary>
        public OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value)
        {
            OperationResult<LookupItem> executionResult = default;
            CallInformation methodInfo = new CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { repositoryId, attributeId, parentAttributeValue, value },
            };
            Exception exception;
            try
            {
                RetryContext restartContext;
                bool restart;
                RetryContext context = new RetryContext();
                bool reauthenticate;
                do
                {
                    try
                    {
                        exception = null;
                        restartContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(methodInfo);
                                    // No operation id exists for this call, so null is passed to
                                    // the base class.
                                    executionResult = CallServiceWithResult<OperationResult<LookupItem>>(client =>
                                    {
                                        // All four arguments reach the client exactly as received.
                                        // No checks are made here for null or empty strings.
                                        return client.GetLookupItem(repositoryId, attributeId, parentAttributeValue, value);
                                    }, null);
                                }
                                catch (Exception e)
                                {
                                    exception = e;
                                    if (!ITraceLogCallDecorator.Value.OnException(methodInfo, exception))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                exception = e;
                                restartContext.Exception = exception;
                                restartContext.ExecutionResult = executionResult;
                                // Renewed per outer pass, so a restart policy keyed on this
                                // context only counts attempts within the current pass.
                                restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                                if (restart)
                                {
                                    continue;
                                }
                                throw;
                            }
                            restartContext.Exception = exception;
                            restartContext.ExecutionResult = executionResult;
                            restart = IRestartHostDecorator.Value.ShouldRetry(methodInfo, restartContext);
                        }
                        while (restart);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        context.Exception = exception;
                        context.ExecutionResult = executionResult;
                        reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                        if (reauthenticate)
                        {
                            continue;
                        }
                        throw;
                    }
                    context.Exception = exception;
                    context.ExecutionResult = executionResult;
                    // Evaluated after every completed inner loop, whether or not the last attempt
                    // failed and was swallowed.
                    reauthenticate = IOperationUnauthenticatedDecorator.Value.ShouldRetry(methodInfo, context);
                }
                while (reauthenticate);
            }
            catch (Exception e)
            {
                exception = e;
                // A true answer turns the failure into a normal return of the current result.
                if (!IOperationConnectionIssueDecorator.Value.OnException(methodInfo, exception))
                {
                    throw;
                }
            }
            // Reached after success or after a swallowed failure, then both exit hooks run in
            // order.
            IOperationConnectionIssueDecorator.Value.OnExit(methodInfo, executionResult);
            ITraceLogCallDecorator.Value.OnExit(methodInfo, executionResult);
            // Returns the looked-up item, or null if a swallowed failure occurred before any
            // attempt produced one.
            return executionResult;
        }
    }
}

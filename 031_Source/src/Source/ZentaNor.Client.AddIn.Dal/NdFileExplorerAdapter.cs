/*
 * Sends file-explorer requests to a service through CallServiceWithResult and wraps each one in
 * decorator hooks for tracing and retries. Each public method records itself and its arguments in
 * a CallInformation, then runs the call in loops. The trace decorator sees each entry and any
 * exception. The restart-host decorator decides whether to repeat the single call. In every method
 * except GetOutlookQuickSelectionRule, the unauthenticated decorator then decides whether to rerun
 * that whole inner loop, and whatever still fails goes to the connection-issue decorator, which
 * may absorb it. The four decorators are static lazies, wired up once by the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Search;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Runs once per type, before the first use of the adapter, so every instance shares the
        /// same four decorator lazies.
        /// </summary>
        static NdFileExplorerAdapter()
        {
            // Each Lazy wraps the factory's generic GetDecorator method group, so no decorator is
            // fetched until the first .Value read; the default Lazy mode makes concurrent first
            // reads build a single instance.
            IOperationConnectionIssueDecorator = new Lazy<IOperationConnectionIssueDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<IOperationConnectionIssueDecorator>);
            IOperationUnauthenticatedDecorator = new Lazy<IOperationUnauthenticatedDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<IOperationUnauthenticatedDecorator>);
            IRestartHostDecorator = new Lazy<IRestartHostDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<IRestartHostDecorator>);
            ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);
        }

        /// <summary>
        /// Returns the service's region answer for one document id inside three layers of retry and
        /// error handling; if the connection-issue decorator absorbs a failure, the caller gets
        /// whatever result last held, which is default (null) when no attempt assigned it.
        /// </summary>
        public OperationResult<string> GetDocumentServiceRegion(string documentId)
        {
            // Built once and passed to every hook on every attempt, so the hooks can link the
            // entry, the retries and the exit of one call.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                    documentId
                }
            };
            // Declared outside all loops, so a value from an earlier attempt stays in place for
            // later retry contexts and for the final OnExit calls.
            OperationResult<string> result = default;
            try
            {
                Exception exception;
                bool retrySession;
                // Created once per call rather than per attempt, so anything the unauthenticated
                // decorator keeps in this context lasts across session retries.
                var sessionRetryContext = new RetryContext();
                do
                {
                    try
                    {
                        // Reset so that an exception from an earlier session round does not reach
                        // this round's retry decisions.
                        exception = null;
                        bool retryOperation;
                        // A fresh context for each session round, so restart-host retry state
                        // starts over after every session retry.
                        var operationRetryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                // Cleared at each attempt, so the normal-path check sees null
                                // after a clean call even if the previous attempt failed.
                                exception = null;
                                try
                                {
                                    // OnEntry runs once per attempt, while the OnExit calls at the
                                    // end run only once per method call.
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    result = CallServiceWithResult(client => client.GetDocumentServiceRegion(documentId), null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    // A true return swallows the exception but leaves it in
                                    // exception, so the normal-path ShouldRetry below still sees
                                    // it; a false return rethrows it into the restart-host
                                    // handler.
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                        throw;
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                operationRetryContext.Exception = exception;
                                operationRetryContext.ExecutionResult = result;
                                retryOperation = IRestartHostDecorator.Value.ShouldRetry(callInformation, operationRetryContext);
                                // In a do-while, continue jumps to the while test; retryOperation
                                // is already true here, so the call runs again instead of the loop
                                // ending.
                                if (retryOperation)
                                    continue;
                                throw;
                            }

                            // Reached after a clean attempt or a swallowed failure; the
                            // restart-host decorator can still ask for another attempt, and it
                            // gets null as the exception after a clean one.
                            operationRetryContext.Exception = exception;
                            operationRetryContext.ExecutionResult = result;
                            retryOperation = IRestartHostDecorator.Value.ShouldRetry(callInformation, operationRetryContext);
                        } while (retryOperation);
                    }
                    catch (Exception ex)
                    {
                        // Catches whatever leaves the inner loop, including a rethrow from the
                        // restart-host path or an exception thrown by ShouldRetry itself.
                        exception = ex;
                        sessionRetryContext.Exception = exception;
                        sessionRetryContext.ExecutionResult = result;
                        retrySession = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, sessionRetryContext);
                        // The same continue rule applies: retrySession is true, so the outer loop
                        // starts again with a new operation context.
                        if (retrySession)
                            continue;
                        throw;
                    }

                    // After a clean inner loop, exception holds null here; if the last failure was
                    // swallowed, it holds that exception.
                    sessionRetryContext.Exception = exception;
                    sessionRetryContext.ExecutionResult = result;
                    retrySession = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, sessionRetryContext);
                } while (retrySession);
            }
            catch (Exception ex)
            {
                // If the connection-issue decorator handles the exception, control falls through
                // to the exit hooks and the current result is returned; otherwise the exception
                // propagates and neither OnExit runs.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, ex))
                    throw;
            }

            // Connection-issue exit runs first and trace exit last, so the trace hooks bracket
            // everything else in the call.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Uses only tracing and the restart-host retry, with no session loop and no
        /// connection-issue layer, so any exception the restart-host decorator does not retry
        /// reaches the caller directly and trace OnExit is skipped.
        /// </summary>
        public EmailSelectedSaveTypes? GetOutlookQuickSelectionRule()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = Array.Empty<object>()
            };
            // Null is both the starting value and a possible answer from the service.
            EmailSelectedSaveTypes? result = default;
            Exception exception;
            bool retry;
            // A single context serves every attempt of this call, since there is no outer session
            // loop to renew it.
            var retryContext = new RetryContext();
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.GetOutlookQuickSelectionRule(), null);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // When the trace decorator swallows the exception, control skips the catch
                        // below and reaches the normal-path retry check with exception still set.
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                            throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    // Continue goes to the while test with retry already true, so the service is
                    // called again.
                    if (retry)
                        continue;
                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                // On a clean attempt this still asks the decorator, with a null exception and the
                // fresh result, whether to repeat.
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// The optional operationId defaults to null and is forwarded unchanged both to the service
        /// call and to the recorded arguments.
        /// </summary>
        public OperationResult<List<FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId = null)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                    repositoryId,
                    operationId
                }
            };
            OperationResult<List<FlexStoreLocationInfo>> result = default;
            try
            {
                Exception exception;
                bool retrySession;
                var sessionRetryContext = new RetryContext();
                do
                {
                    try
                    {
                        exception = null;
                        bool retryOperation;
                        // Same layered retry as GetDocumentServiceRegion: a restart-host loop
                        // nested inside an unauthenticated session loop.
                        var operationRetryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    // The lambda captures both parameters, so each retry resends
                                    // the same values.
                                    result = CallServiceWithResult(client => client.GetFlexStoreLocations(repositoryId, operationId), null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                        throw;
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                operationRetryContext.Exception = exception;
                                operationRetryContext.ExecutionResult = result;
                                retryOperation = IRestartHostDecorator.Value.ShouldRetry(callInformation, operationRetryContext);
                                if (retryOperation)
                                    continue;
                                throw;
                            }

                            operationRetryContext.Exception = exception;
                            operationRetryContext.ExecutionResult = result;
                            retryOperation = IRestartHostDecorator.Value.ShouldRetry(callInformation, operationRetryContext);
                        } while (retryOperation);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        sessionRetryContext.Exception = exception;
                        sessionRetryContext.ExecutionResult = result;
                        retrySession = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, sessionRetryContext);
                        if (retrySession)
                            continue;
                        throw;
                    }

                    sessionRetryContext.Exception = exception;
                    sessionRetryContext.ExecutionResult = result;
                    retrySession = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, sessionRetryContext);
                } while (retrySession);
            }
            catch (Exception ex)
            {
                // An absorbed failure returns the last assigned result, or default (null) if no
                // attempt assigned one.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, ex))
                    throw;
            }

            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Every optional parameter is nullable with a null default and is forwarded unchanged, so
        /// null means the caller gave no value, not a default chosen here.
        /// </summary>
        public OperationResult<SecuredLinkModel> GetSecuredLink(
            string documentId,
            string password = null,
            DateTime? expirationDate = null,
            bool? download = null,
            int? version = null,
            bool? @lock = null,
            bool? notifyMe = null)
        {
            // All seven arguments, nulls included, are recorded in parameter order for the hooks.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                    documentId,
                    password,
                    expirationDate,
                    download,
                    version,
                    @lock,
                    notifyMe
                }
            };
            OperationResult<SecuredLinkModel> result = default;
            try
            {
                Exception exception;
                bool retrySession;
                var sessionRetryContext = new RetryContext();
                do
                {
                    try
                    {
                        exception = null;
                        bool retryOperation;
                        // A new context for each session round, like the other methods.
                        var operationRetryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    // @lock is the verbatim form of the keyword lock, used here as
                                    // a parameter name.
                                    result = CallServiceWithResult(client => client.GetSecuredLink(
                                        documentId, password, expirationDate, download, version, @lock, notifyMe), null);
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
                                        throw;
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                operationRetryContext.Exception = exception;
                                operationRetryContext.ExecutionResult = result;
                                retryOperation = IRestartHostDecorator.Value.ShouldRetry(callInformation, operationRetryContext);
                                if (retryOperation)
                                    continue;
                                throw;
                            }

                            operationRetryContext.Exception = exception;
                            operationRetryContext.ExecutionResult = result;
                            // A restart-host retry repeats only the service call; a session retry
                            // repeats this whole inner loop.
                            retryOperation = IRestartHostDecorator.Value.ShouldRetry(callInformation, operationRetryContext);
                        } while (retryOperation);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        sessionRetryContext.Exception = exception;
                        sessionRetryContext.ExecutionResult = result;
                        retrySession = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, sessionRetryContext);
                        if (retrySession)
                            continue;
                        throw;
                    }

                    sessionRetryContext.Exception = exception;
                    sessionRetryContext.ExecutionResult = result;
                    retrySession = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, sessionRetryContext);
                } while (retrySession);
            }
            catch (Exception ex)
            {
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, ex))
                    throw;
            }

            // Reached after success or after an absorbed failure, never after an exception that
            // propagated.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        #region Interface IAreaAwareClass Implementation

        /// <summary>
        /// Settable auto-properties for IAreaAwareClass; they stay null and the enum default until
        /// assigned.
        /// </summary>
        public IEventStream GlobalEvents { get; set; }
        public DecoratorArea DecoratorArea { get; set; }

        #endregion Interface IAreaAwareClass Implementation
    }
}

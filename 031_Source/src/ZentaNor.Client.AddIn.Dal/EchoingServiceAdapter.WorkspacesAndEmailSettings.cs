/*
 * Most methods here pass workspace, document-profile, email and attachment calls on to the echoing
 * service client through CallService or CallServiceWithResult. Each call is wrapped in the same
 * hand-written decorator pipeline. Every method builds one CallInformation that describes itself
 * and its arguments, tells the trace-log decorator on entry to each attempt, and after each
 * attempt lets the restart-host decorator decide whether to run the call again. SetDocumentProfile
 * adds an outer loop decided by the unauthenticated-operation decorator and an outermost handler
 * from the connection-issue decorator. The trace-log exit notification is raised once, after the
 * loops end; an exception that is rethrown skips it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Timers;

using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        #region [ Public Methods ]

        #region [ Check-In / Login Sub Methods ]

        /// <summary>
        /// Reference copy of the void-call template: one retry loop around the service call, with
        /// the trace-log decorator inside it and the restart-host decorator deciding whether to
        /// loop.
        /// </summary>
        public void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType)
        {
            // CallInformation is built once, before the loop, so every attempt and every decorator
            // call gets the same instance and the same argument array, here holding only the view
            // type.
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { workspaceViewType } };
            Exception exception;
            // The same RetryContext object is passed to every ShouldRetry call in this invocation,
            // so whatever the restart-host decorator records on it carries over from one attempt
            // to the next.
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    // Cleared on each pass so that an exception from an earlier attempt is not
                    // reported again after a later attempt succeeds.
                    exception = null;
                    try
                    {
                        // OnEntry runs on every attempt, not just the first: a call that is
                        // retried twice is traced as entered three times but exited once.
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // The lambda receives the client and captures workspaceViewType, so every
                        // retry sends the same value.
                        CallService(client => client.UpdateWorkspacesDefaultView(workspaceViewType));
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // If the trace-log decorator returns true, the exception is swallowed: it
                        // stays in exception, reaches ShouldRetry below, and if no retry follows
                        // the method returns normally. If it returns false, the bare throw keeps
                        // the original stack trace and hands the exception to the outer catch.
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = null;
                    // ExecutionResult is always null here because the service call returns
                    // nothing.
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    // In a do-while, continue jumps to the while condition, which reads retry; it
                    // was just set to true, so the loop repeats. When retry is false the exception
                    // is rethrown, and OnExit below is never reached.
                    if (retry) continue;
                    throw;
                }
                // Reached after a success or after an exception the tracer swallowed. ShouldRetry
                // is consulted either way, so even a successful attempt can be repeated if the
                // decorator asks for it.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Same template as UpdateWorkspacesDefaultView, except that the string from
        /// CallServiceWithResult is kept in result and shown to the decorators.
        /// </summary>
        public string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData)
        {
            // result is declared outside the loop and never reset between attempts. If a first
            // attempt succeeds, a retry is requested and the second attempt's exception is
            // swallowed, the method returns the first attempt's path.
            string result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { metaData } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.TryBuildWorkspaceNavigationPath(metaData));
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    // On the failure path result holds whatever the last completed attempt
                    // assigned, or null if no attempt completed.
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            // The trace-log exit receives the same value that is returned to the caller.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Three layers wrap the service call: the restart-host retry loop innermost, then an outer
        /// loop repeated at the unauthenticated-operation decorator's request, then an outermost
        /// catch in which the connection-issue decorator may swallow whatever escapes both loops.
        /// </summary>
        public OperationResult SetDocumentProfile(string id, List<ProfileAttribute> attributes)
        {
            OperationResult result = default;
            // The argument array holds the id and the attributes list object itself, not a copy of
            // its items.
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { id, attributes } };
            try
            {
                Exception exception;
                RetryContext retryContext;
                bool retry;
                // outerRetryContext lives for the whole invocation, while the inner retryContext
                // is replaced on every outer pass.
                RetryContext outerRetryContext = new RetryContext();
                bool retryOuter;
                do
                {
                    try
                    {
                        exception = null;
                        // A new inner context on each outer pass means the restart-host decorator
                        // starts each new round with a RetryContext that carries nothing from the
                        // previous round.
                        retryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    // OnEntry runs once per inner attempt across all outer rounds;
                                    // two outer rounds of two attempts each give four entry
                                    // notifications.
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    result = CallServiceWithResult(client => client.SetDocumentProfile(id, attributes));
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                retryContext.Exception = exception;
                                retryContext.ExecutionResult = result;
                                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                                if (retry) continue;
                                // Rethrowing here leaves the inner loop and lands in the outer
                                // catch, where the unauthenticated-operation decorator sees the
                                // same exception.
                                throw;
                            }
                            retryContext.Exception = exception;
                            retryContext.ExecutionResult = result;
                            retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                        } while (retry);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        outerRetryContext.Exception = exception;
                        outerRetryContext.ExecutionResult = result;
                        // The outer decision gets its own context, so its state is kept apart from
                        // that of the restart-host decorator.
                        retryOuter = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, outerRetryContext);
                        // continue jumps to the outer while condition, which reads the retryOuter
                        // just set; when it is true, a whole new inner loop starts with a fresh
                        // RetryContext.
                        if (retryOuter) continue;
                        throw;
                    }
                    // After the inner loop ends without throwing, exception holds what the last
                    // inner attempt left: null after a success, or an exception the tracer
                    // swallowed. For example, an attempt throws, the tracer swallows it and
                    // restart-host declines; exception is non-null here, and the unauthenticated
                    // decorator can still ask for another round.
                    outerRetryContext.Exception = exception;
                    outerRetryContext.ExecutionResult = result;
                    retryOuter = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, outerRetryContext);
                } while (retryOuter);
            }
            catch (Exception ex)
            {
                // Any exception that escaped both loops reaches the connection-issue decorator. If
                // it returns true, the method goes on to the exit notifications and returns
                // result, which may be null. Otherwise the exception is rethrown and no exit
                // notification is raised.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, ex)) throw;
            }
            // Exit notifications run in this order, connection-issue first and then trace-log,
            // each receiving the final result.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Void template with two file names that are passed unchanged to the client on every
        /// attempt.
        /// </summary>
        public void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { originalFileName, copyFileName } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        CallService(client => client.TryRunProcessDocumentClosureForCopiedDocument(originalFileName, copyFileName));
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    // Null because this call returns no value; only the exception informs the
                    // retry decision.
                    retryContext.ExecutionResult = null;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            // Reached only when the loop ends without a rethrow, including after a swallowed
            // exception.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        #endregion

        #region [ Email Management ]

        /// <summary>
        /// Parameterless getter; MethodArguments is an empty array rather than null, so decorators
        /// receive zero arguments.
        /// </summary>
        public bool GetPromptFileEmails()
        {
            // result starts as false, and false is returned if the failure of the only completed
            // attempt is swallowed with no retry.
            bool result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.GetPromptFileEmails());
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    // ExecutionResult holds the bool from the last successful attempt, or false if
                    // none succeeded.
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Same parameterless bool template as GetPromptFileEmails, calling a different client
        /// operation.
        /// </summary>
        public bool GetDeleteEmailsFromOutlook()
        {
            // Defaults to false, which is also what a swallowed failure with no retry returns.
            bool result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.GetDeleteEmailsFromOutlook());
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        public DocumentEchoInfo GetDocumentEchoInfoWithUpdatedIsOfficialFlag(string fullFileName)
        {
            DocumentEchoInfo result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { fullFileName } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        throw new NotSupportedException();
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        #endregion

        #region [ Email Management.AttachMatch ]

        /// <summary>
        /// Returns the string the service produces; it is null when no attempt completed and the
        /// failure was swallowed.
        /// </summary>
        public string CreateUniqueFolderInAttachmentsFolder()
        {
            string result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // Each retry calls the client again, so a repeated attempt asks the
                        // service for another folder.
                        result = CallServiceWithResult(client => client.CreateUniqueFolderInAttachmentsFolder());
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// The files list is shared by reference between the argument array and the client lambda,
        /// so the decorators and the service call see the same list object.
        /// </summary>
        public string CreateZipArchive(List<string> files, string archiveName)
        {
            string result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { files, archiveName } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // files and archiveName are captured by the lambda, so a retry sends the
                        // same list object and name.
                        result = CallServiceWithResult(client => client.CreateZipArchive(files, archiveName));
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// result defaults to 0, so a swallowed failure with no retry gives the caller a maximum
        /// length of 0.
        /// </summary>
        public int GetMaxAllowedAttachmentNameLength()
        {
            int result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.GetMaxAllowedAttachmentNameLength());
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    // ExecutionResult is boxed into the context, holding 0 if no attempt
                    // completed.
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        #endregion

        /// <summary>
        /// Same parameterless bool template; a swallowed failure with no retry returns false.
        /// </summary>
        public bool GetShowExtOutlookFeatures()
        {
            bool result = default;
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } };
            Exception exception;
            RetryContext retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    exception = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.GetShowExtOutlookFeatures());
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception)) throw;
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = result;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry) continue;
                    throw;
                }
                retryContext.Exception = exception;
                retryContext.ExecutionResult = result;
                // As in the other methods, ShouldRetry is also called after a success, so the
                // decorator decides whether the loop ends.
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }
    }

    #endregion
}

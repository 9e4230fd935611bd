/*
 * Adds to the adapter a set of pass-through calls to the echoing service client, each wrapped in
 * logging and retry handling supplied by decorator singletons. Every method builds one
 * CallInformation, then loops: it reports entry to the trace decorator, runs the client call
 * through CallService or CallServiceWithResult, and asks IRestartHostDecorator whether to run the
 * attempt again, after both failures and successes. The trace decorator may swallow an exception,
 * in which case the retry decision still sees it. The two rename methods nest this loop inside a
 * second loop driven by IOperationUnauthenticatedDecorator. They also let
 * IOperationConnectionIssueDecorator swallow a final failure and return the default result.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        #region Public methods

        /// <summary>
        /// Gets a flag from the service by calling GetAllowFolderViewUpdate on the client inside
        /// the trace-and-retry loop, returning the value from the last attempt that completed.
        /// </summary>
        public bool GetAllowFolderViewUpdate()
        {
            // Stays false if no attempt assigns it. This happens when the first call throws and
            // the trace decorator swallows the exception and the restart decorator then declines a
            // retry.
            var result = default(bool);
            // Built once per call and passed unchanged to every decorator on every attempt, so
            // entry, exception, retry and exit notifications all describe the same invocation. The
            // argument array is empty because the method takes no parameters.
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { }};

            Exception lastException = null;
            // Created once per call rather than per attempt, so the same context object is updated
            // and handed to ShouldRetry on each pass. Whatever the decorator keeps in it, such as
            // an attempt count, survives between attempts.
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    // Cleared at the start of each attempt so that a successful retry reports a
                    // null exception, not the one from the failed attempt before it.
                    lastException = null;
                    try
                    {
                        // Called on every attempt, so a call that is retried twice produces three
                        // entry notifications but only one exit notification.
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.GetAllowFolderViewUpdate());
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        // A true return swallows the exception. Control then falls through to the
                        // post-attempt retry check with lastException still set, while a false
                        // return rethrows into the outer catch.
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    // Reached only when the trace decorator did not swallow the exception. The
                    // restart decorator sees the exception together with whatever result the
                    // earlier attempts left behind.
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    paramRetryContext.ExecutionResult = result;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    // In a do-while, continue jumps to the while condition. Because repeat was
                    // just set to true, the loop starts another attempt.
                    if (repeat)
                        continue;
                    // Rethrows the original exception with its stack intact. OnExit is not called
                    // on this path, so the trace decorator sees an entry and an exception but no
                    // exit.
                    throw;
                }
                // Runs after a successful call or a swallowed exception. The restart decorator is
                // consulted here too and may ask for another attempt even though nothing
                // propagated. Example: attempt one throws and is not swallowed, so ShouldRetry
                // returns true; attempt two succeeds with true, and ShouldRetry is asked again
                // with Exception null and ExecutionResult true; a false answer ends the loop and
                // true is returned.
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = result;
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            // Reached only once the loop ends without a propagating exception. The final result is
            // logged exactly once however many attempts ran.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Fetches the retain-profile-attributes mode from the client with the same single-level
        /// trace-and-retry loop as GetAllowFolderViewUpdate.
        /// </summary>
        public RetainProfileAttributeMode GetRetainProfileAttributesMode()
        {
            // Holds the default value of RetainProfileAttributeMode until an attempt succeeds.
            // That default is returned if every attempt's exception is swallowed.
            var result = default(RetainProfileAttributeMode);
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { }};

            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // The lambda is handed to CallServiceWithResult, which supplies the client
                        // instance; this method never touches the client directly.
                        result = CallServiceWithResult(client => client.GetRetainProfileAttributesMode());
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    paramRetryContext.ExecutionResult = result;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = result;
                // Because ShouldRetry is asked even after a clean call, a decorator that keeps
                // answering true keeps this loop running. Termination depends entirely on the
                // restart decorator.
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Reads the compare-documents display flag from the service using the single-level
        /// trace-and-retry loop. It returns false if no attempt completes and the failure is
        /// swallowed.
        /// </summary>
        public bool GetShowCompareDocuments()
        {
            var result = default(bool);
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { }};

            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.GetShowCompareDocuments());
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        // When this returns true on a retried attempt, result keeps the value from
                        // the last attempt that completed, or false if none did.
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    paramRetryContext.ExecutionResult = result;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = result;
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Renames a document on the service. Two nested retry loops surround the call: the inner
        /// one asks IRestartHostDecorator after each attempt, and the outer one asks
        /// IOperationUnauthenticatedDecorator after each full run of the inner loop. Failures that
        /// escape both loops go to IOperationConnectionIssueDecorator, which may swallow them, in
        /// which case the method returns the default OperationResult&lt;bool&gt; instead of
        /// throwing.
        /// </summary>
        public OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName)
        {
            var result = default(OperationResult<bool>);
            // All three arguments are captured in order so every decorator sees the document id
            // and both names exactly as the caller passed them.
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] {id, originalDocumentName, newDocumentName}};

            Exception lastException = null;
            try
            {
                // Lives for the whole call, so the unauthenticated decorator sees one context
                // across every outer pass.
                var unauthenticatedRetryContext = new RetryContext();
                var repeat = false;
                do
                {
                    try
                    {
                        lastException = null;
                        // Created fresh on each outer pass, so restart-retry state starts over
                        // each time the unauthenticated decorator asks for a new run.
                        var paramRetryContext = new RetryContext();
                        var repeatCall = false;
                        do
                        {
                            try
                            {
                                // Reset here as well as in the outer loop so that each inner
                                // attempt starts without the previous attempt's exception.
                                lastException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    result = CallServiceWithResult(client => client.RenameDocument(id, originalDocumentName, newDocumentName));
                                }
                                catch (Exception e)
                                {
                                    lastException = e;
                                    var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                                    if (!ignore)
                                        throw;
                                }
                            }
                            catch (Exception e)
                            {
                                lastException = e;
                                paramRetryContext.Exception = lastException;
                                paramRetryContext.ExecutionResult = result;
                                repeatCall = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                                if (repeatCall)
                                    continue;
                                // Rethrows out of the inner loop into the unauthenticated catch
                                // below, so only exceptions the restart decorator declined to
                                // retry reach that decorator.
                                throw;
                            }
                            paramRetryContext.Exception = lastException;
                            paramRetryContext.ExecutionResult = result;
                            repeatCall = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                        } while (repeatCall);
                    }
                    catch (Exception e)
                    {
                        // Catches an exception that escaped the inner loop. The unauthenticated
                        // decorator then decides whether to rerun the whole inner loop, for
                        // example after signing in again.
                        lastException = e;
                        unauthenticatedRetryContext.Exception = lastException;
                        unauthenticatedRetryContext.ExecutionResult = result;
                        repeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedRetryContext);
                        if (repeat)
                            continue;
                        // Declining here sends the exception to the outermost catch, where the
                        // connection-issue decorator gets the last word.
                        throw;
                    }
                    // Also consulted after a clean inner loop, with Exception null or holding a
                    // swallowed exception, so the outer loop can repeat even without a thrown
                    // error.
                    unauthenticatedRetryContext.Exception = lastException;
                    unauthenticatedRetryContext.ExecutionResult = result;
                    repeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedRetryContext);
                } while (repeat);
            }
            catch (Exception e)
            {
                lastException = e;
                // If this returns true the exception is dropped, and the method continues to the
                // exit notifications with result as it stood. That value is the default if no
                // attempt completed.
                var ignore = IOperationConnectionIssueDecorator.Value.OnException(callInformation, lastException);
                if (!ignore)
                    throw;
            }

            // The connection-issue decorator is told about the exit before the trace decorator,
            // and both run both on success and on a swallowed failure.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Renames a container described by a StorageItemInfo, using the same two-level retry
        /// structure and connection-issue handling as RenameDocument.
        /// </summary>
        public OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName)
        {
            var result = default(OperationResult<bool>);
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] {itemInfo, originalName, newName}};

            Exception lastException = null;
            try
            {
                var unauthenticatedRetryContext = new RetryContext();
                var repeat = false;
                do
                {
                    try
                    {
                        lastException = null;
                        // A new restart context on every outer pass mirrors RenameDocument, so the
                        // inner retry state never leaks across unauthenticated retries.
                        var paramRetryContext = new RetryContext();
                        var repeatCall = false;
                        do
                        {
                            try
                            {
                                lastException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    result = CallServiceWithResult(client => client.RenameContainer(itemInfo, originalName, newName));
                                }
                                catch (Exception e)
                                {
                                    lastException = e;
                                    var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                                    if (!ignore)
                                        throw;
                                }
                            }
                            catch (Exception e)
                            {
                                lastException = e;
                                paramRetryContext.Exception = lastException;
                                paramRetryContext.ExecutionResult = result;
                                repeatCall = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                                if (repeatCall)
                                    continue;
                                throw;
                            }
                            paramRetryContext.Exception = lastException;
                            paramRetryContext.ExecutionResult = result;
                            repeatCall = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                        } while (repeatCall);
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        unauthenticatedRetryContext.Exception = lastException;
                        unauthenticatedRetryContext.ExecutionResult = result;
                        // Receives the same CallInformation as the inner decorators, so it can
                        // inspect the item and both names when deciding whether to retry.
                        repeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedRetryContext);
                        if (repeat)
                            continue;
                        throw;
                    }
                    unauthenticatedRetryContext.Exception = lastException;
                    unauthenticatedRetryContext.ExecutionResult = result;
                    repeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedRetryContext);
                } while (repeat);
            }
            catch (Exception e)
            {
                lastException = e;
                // A false return rethrows. The caller then gets the original exception, and
                // neither OnExit below is called.
                var ignore = IOperationConnectionIssueDecorator.Value.OnException(callInformation, lastException);
                if (!ignore)
                    throw;
            }

            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Registers an attachment for a document and returns the echo info the service sends back.
        /// It uses the single-level trace-and-retry loop; the unauthenticated and connection-issue
        /// decorators are not involved here.
        /// </summary>
        public DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId,
                                                                            string attachmentName,
                                                                            string attachmentExtension,
                                                                            string description,
                                                                            string type,
                                                                            DateTime? attachmentCreationDate,
                                                                            EchoingFileState attachmentState)
        {
            var result = default(DocumentAttachmentEchoInfo);
            // Arguments are boxed into the array in parameter order. A null attachmentCreationDate
            // is stored as a null element, and attachmentState is stored as a boxed value.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments =
                    new object[]
                    {
                        documentId, attachmentName, attachmentExtension, description, type, attachmentCreationDate,
                        attachmentState
                    }
            };

            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // All seven parameters are captured by the lambda and forwarded unchanged,
                        // so every retry sends identical data to the service.
                        result = CallServiceWithResult(client => client.RegisterUniqueDocumentAttachment(documentId, attachmentName, attachmentExtension,
                                                                                              description, type, attachmentCreationDate,
                                                                                              attachmentState));
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    paramRetryContext.ExecutionResult = result;
                    // The restart decorator receives result, which is null unless an earlier
                    // attempt of this same call already returned echo info.
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = result;
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while(repeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Deletes an attachment by its path. Because the operation returns nothing, CallService is
        /// used and every ExecutionResult and OnExit value is null.
        /// </summary>
        public void DeleteDocumentAttachment(string documentAttachmentPath)
        {
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] {documentAttachmentPath}};

            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // CallService has no return value, so success is signalled only by the
                        // absence of an exception.
                        CallService(client => client.DeleteDocumentAttachment(documentAttachmentPath));
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    // Always null for this void operation, so the restart decorator can base its
                    // decision only on the exception.
                    paramRetryContext.ExecutionResult = null;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = null;
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            // A null result is logged on exit because there is no return value to report.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Sends a prepared attachment echo info object to the service through the trace-and-retry
        /// loop, reporting null as the result everywhere.
        /// </summary>
        public void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo)
        {
            var callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { documentAttachmentEchoInfo } };
            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // The same documentAttachmentEchoInfo instance is passed on every attempt.
                        // Any changes the client makes to it during a failed attempt are therefore
                        // visible to the next one.
                        CallService(client => client.UploadDocumentAttachment(documentAttachmentEchoInfo));
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    paramRetryContext.ExecutionResult = null;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    // Rethrows once the restart decorator declines. Callers must expect the
                    // service's own exception type, since nothing here wraps it.
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = null;
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Reads an attachment's echo info by path through the trace-and-retry loop. It returns
        /// null if no attempt completes and the failure is swallowed.
        /// </summary>
        public DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath)
        {
            var result = default(DocumentAttachmentEchoInfo);
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] {documentAttachmentPath}};

            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        result = CallServiceWithResult(client => client.ReadDocumentAttachment(documentAttachmentPath));
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    // Passes the result from an earlier completed attempt, if any, so the
                    // decorator can tell a repeat failure from a first one.
                    paramRetryContext.ExecutionResult = result;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = result;
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Sets an attachment's state by path. It is a void call through the trace-and-retry loop.
        /// </summary>
        public void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState)
        {
            // The state is stored as a boxed value next to the path, so decorators can log or
            // inspect both.
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] {documentAttachmentPath, attachmentState}};

            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // Both parameters are captured by the lambda, so a retry resends the same
                        // state for the same path.
                        CallService(client => client.UpdateAttachmentState(documentAttachmentPath, attachmentState));
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    paramRetryContext.ExecutionResult = null;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = null;
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Records an attachment's last-used date as a long by path. It is a void call through the
        /// trace-and-retry loop.
        /// </summary>
        public void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate)
        {
            // The long date is boxed into the argument array, so decorators see it as an object
            // holding an Int64.
            var callInformation = new CallInformation {Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] {documentAttachmentPath, attachmentLastUsedDate}};

            Exception lastException = null;
            var paramRetryContext = new RetryContext();
            var repeat = false;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // The value is forwarded unchanged; any conversion of the long happens
                        // outside this adapter.
                        CallService(client => client.UpdateAttachmentLastUsedDate(documentAttachmentPath, attachmentLastUsedDate));
                    }
                    catch (Exception e)
                    {
                        lastException = e;
                        var ignore = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);
                        if (!ignore)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    lastException = e;
                    paramRetryContext.Exception = lastException;
                    paramRetryContext.ExecutionResult = null;
                    repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
                    if (repeat)
                        continue;
                    throw;
                }
                paramRetryContext.Exception = lastException;
                paramRetryContext.ExecutionResult = null;
                // Consulted after every attempt, including successful ones, with a null result, as
                // in the other void methods.
                repeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, paramRetryContext);
            } while (repeat);
            // Logs exit with a null result once the loop ends without a propagating exception.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        #endregion
    }
}

/*
 * Forwards document-closure, stamp-location, metadata, profile-template, file-timestamp and
 * folder-lookup requests to a service client through the class's CallService and
 * CallServiceWithResult helpers, and wraps every call in the same decorator protocol. Each method
 * packs itself and its arguments into a CallInformation and then loops. Before each attempt the
 * trace decorator's OnEntry runs, and its OnException decides whether a failure is swallowed or
 * rethrown. After every attempt, failed or not, the restart-host decorator's ShouldRetry decides
 * whether to go again, reading a RetryContext that carries the latest exception and result. OnExit
 * runs once, after the loop ends normally, and an exception that leaves the loop skips it.
 * GetMetadata nests that loop inside a second one driven by an unauthenticated-operation
 * decorator, and wraps both in a connection-issue decorator that may swallow what escapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        /*
         *CallServiceWithResult and CallService methods
         * support decorators frame work and call service methods
         * you have to use CallService and CallServiceresult only
         * to call serivce methods
         */

        /// <inheritdoc />
        public Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers)
        {
            // Starts as null and is not reset between attempts. An attempt whose exception the
            // trace decorator swallows therefore leaves the value from the previous attempt in
            // place, or null if none succeeded, and that value is what gets returned.
            Tuple<string, bool> result = null;

            // Built once per call and passed unchanged to every decorator hook, so all hooks see
            // the same method and argument array. MethodBase.GetCurrentMethod reports this adapter
            // method, not the client method it forwards to.
            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { identifiers }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            // The loop exits only through break, when ShouldRetry returns false after an attempt,
            // or through a throw. Continue inside a do-while(true) jumps to the always-true
            // condition and starts the next attempt. Example: attempt one fails and is rethrown,
            // ShouldRetry says yes, attempt two succeeds, ShouldRetry says no; OnEntry has run
            // twice and OnExit runs once.
            do
            {
                // Reset on each pass so that an exception from an earlier attempt is not reported
                // again for an attempt that succeeded.
                Exception currentException = null;
                try
                {
                    // The inner try lets the trace decorator see every failure first, including
                    // one thrown by OnEntry itself. Only failures it declines to handle reach the
                    // outer catch and the retry decision.
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // The identifiers are copied into a new list each time the lambda runs, so
                        // a lazily evaluated sequence is enumerated again on every attempt.
                        result = CallServiceWithResult(
                            client => client.SearchDocumentsByIdentifiersUrl(identifiers.ToList()));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        // When OnException returns true, the exception is swallowed here and the
                        // attempt counts as finished. The code below still records the exception
                        // in the retry context, so ShouldRetry can act on it.
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Reached by the rethrow above, or by an exception thrown from OnException
                    // itself.
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = result;

                    // The same RetryContext instance is handed over on every attempt, with
                    // Exception and ExecutionResult overwritten each time, so any state the
                    // decorator keeps on it carries across attempts.
                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    // When no retry is wanted, the exception propagates with its original stack
                    // trace, and OnExit below is not called for this call.
                    throw;
                }

                // After a clean attempt currentException is still null, so the context shows
                // success. After a swallowed failure it holds that exception.
                retryContext.Exception = currentException;
                retryContext.ExecutionResult = result;

                // Asked even after a successful attempt, so the decorator can also repeat a call
                // based on the returned result.
                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            // Runs once per call, after the last attempt, with whatever result the loop left
            // behind.
            ITraceLogCallDecorator.Value.OnExit(callInfo, result);
            return result;
        }




        /// <inheritdoc />
        public void ProcessDocumentClosure(string fileName, bool doUpload = false, bool raiseEvent = true, bool resetIndependentProcessLocker = false,
                                           bool forceDeleteFileAfterClosing = false, bool deleteIfUploadFailed = false, int? previousOfficialVersion = null,
                                           bool setOfficialOnUpload = false, bool tryToWaitForFileUnlockingOnUpload = false)
        {
            // All nine parameters, defaulted ones included, go into the argument array in
            // declaration order, so decorators see the values actually used for the call.
            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName, doUpload, raiseEvent, resetIndependentProcessLocker, forceDeleteFileAfterClosing, deleteIfUploadFailed,
                                                 previousOfficialVersion, setOfficialOnUpload, tryToWaitForFileUnlockingOnUpload }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // The captured arguments are sent unchanged on every retry. A retry after
                        // a partly completed closure therefore repeats the request with the same
                        // flags.
                        CallService(client => client.ProcessDocumentClosure(fileName, doUpload, raiseEvent, resetIndependentProcessLocker,
                                                forceDeleteFileAfterClosing, deleteIfUploadFailed, previousOfficialVersion,
                                                setOfficialOnUpload, tryToWaitForFileUnlockingOnUpload));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    // There is no return value, so ExecutionResult is always null, and ShouldRetry
                    // can decide only on the exception.
                    retryContext.ExecutionResult = null;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = null;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            // OnExit receives null because the method returns nothing.
            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }


        /// <inheritdoc />
        public void SaveConflictedStampLocation(string fullFileName, StampLocation conflictedStampLocation)
        {
            // Follows the same single-loop pattern as ProcessDocumentClosure; only the argument
            // array and the forwarded client call differ.
            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFileName, conflictedStampLocation }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // Both arguments are captured by the lambda, so every retry sends the same
                        // file name and the same stamp location object.
                        CallService(client => client.SaveConflictedStampLocation(fullFileName, conflictedStampLocation));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = null;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = null;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }
     

        /// <inheritdoc />
        public OperationResult<NdDirectoryMetadata> GetMetadata(string cabinet, List<NdDocumentAttribute> attributes)
        {
            // Holds the last value returned by the client. If no attempt returns and the
            // connection-issue decorator swallows the failure, the method returns this default
            // value.
            OperationResult<NdDirectoryMetadata> result = default(OperationResult<NdDirectoryMetadata>);

            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { cabinet, attributes }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            try
            {
                // Created once for the whole call and reused across outer passes. The inner
                // RetryContext, in contrast, is created anew on each outer pass, so the
                // restart-host decorator starts from a fresh context after every unauthenticated
                // retry.
                var unauthenticatedContext = new RetryContext();
                do
                {
                    // Declared in the outer loop and shared with the inner loop. After the inner
                    // loop ends it holds the exception the trace decorator swallowed on the last
                    // inner attempt, or null.
                    Exception currentException = null;
                    try
                    {
                        var retryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                // Cleared at the start of each inner attempt because the variable
                                // outlives the inner loop and would otherwise carry an earlier
                                // attempt's exception forward.
                                currentException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInfo);

                                    // The same cabinet string and attribute list object are passed
                                    // on every attempt of both loops.
                                    result = CallServiceWithResult(
                                        client =>
                                        {
                                            return client.GetMetadata(cabinet, attributes);
                                        });
                                }
                                catch (Exception exception)
                                {
                                    currentException = exception;

                                    var handleExceptionResult =
                                        ITraceLogCallDecorator.Value.OnException(callInfo, currentException);

                                    if (!handleExceptionResult)
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                currentException = exception;
                                retryContext.Exception = currentException;
                                retryContext.ExecutionResult = result;

                                var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                                if (shouldRetry)
                                {
                                    continue;
                                }

                                // A failure the restart-host decorator does not retry leaves the
                                // inner loop and reaches the unauthenticated decorator in the
                                // outer catch below.
                                throw;
                            }

                            retryContext.Exception = currentException;
                            retryContext.ExecutionResult = result;

                            var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);

                            if (!shouldRetryResult) break;
                        } while (true);
                    }
                    catch (Exception exception)
                    {
                        // Reached when the inner loop throws, that is, when the restart-host
                        // decorator declined to retry a failure or threw itself.
                        currentException = exception;
                        unauthenticatedContext.Exception = currentException;
                        unauthenticatedContext.ExecutionResult = result;

                        // If this returns true, continue restarts the outer loop, which builds a
                        // fresh RetryContext and runs the inner loop again from its first attempt.
                        // Example: two inner attempts fail, restart-host declines on the second,
                        // this decorator accepts; a new inner series then begins with OnEntry on a
                        // new attempt.
                        var shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInfo, unauthenticatedContext);
                        if (shouldRetry)
                        {
                            continue;
                        }

                        // The exception goes on to the outermost catch, where the connection-issue
                        // decorator gets the final say.
                        throw;
                    }

                    // After a normal inner-loop exit, this context receives the last swallowed
                    // exception, or null, together with the latest result.
                    unauthenticatedContext.Exception = currentException;
                    unauthenticatedContext.ExecutionResult = result;

                    // Asked even when the inner loop succeeded, so both decorators have a say on
                    // each outcome. The method leaves the outer loop only when this returns false.
                    var unauthenticatedShouldRetryResult = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInfo, unauthenticatedContext);

                    if (!unauthenticatedShouldRetryResult) break;
                } while (true);
            }
            catch (Exception exception)
            {
                // Any exception that escapes both loops, including one thrown by a decorator, goes
                // to the connection-issue decorator. If it returns true, the exception is dropped,
                // and the method continues to the OnExit calls and returns the current result.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInfo, exception))
                {
                    throw;
                }
            }

            // Connection-issue OnExit runs before trace OnExit. Both also run after a swallowed
            // escaping exception, whereas in the single-loop methods an escaping exception skips
            // OnExit entirely.
            IOperationConnectionIssueDecorator.Value.OnExit(callInfo, result);
            ITraceLogCallDecorator.Value.OnExit(callInfo, result);
            return result;
        }




        /// <inheritdoc />
        public bool IsFileExistsInDatabase(string fullFileName)
        {
            // Starts as false. If the first attempt fails, the trace decorator swallows the
            // exception and no retry follows, the method returns false, the same value a
            // successful check that found nothing would return.
            bool result = false;

            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFileName }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // Each attempt asks the client afresh; a later successful attempt
                        // overwrites any earlier value.
                        result = CallServiceWithResult(
                            client => client.IsFileExistsInDatabase(fullFileName));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = result;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = result;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            ITraceLogCallDecorator.Value.OnExit(callInfo, result);
            return result;
        }


        /// <inheritdoc />
        public void SaveRecentProfileTemplate(NdProfileTemplate profileTemplate, string cabinetId)
        {
            // Same single-loop pattern as the other void methods, with the template and cabinet id
            // recorded in the order the client call receives them.
            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { profileTemplate, cabinetId }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // The template object is captured by reference in the lambda, so a retry
                        // sends its state as it is at that moment, not a copy taken when the
                        // method was entered.
                        CallService(client => client.SaveRecentProfileTemplate(profileTemplate, cabinetId));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = null;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = null;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            // OnExit receives null because nothing is returned.
            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }
       


        /// <inheritdoc />
        public NdProfileTemplate GetRecentProfileTemplate(string cabinetId)
        {
            // Stays null if no attempt assigns it, for example when the first attempt's failure is
            // swallowed and no retry follows; callers then receive null.
            NdProfileTemplate result = null;

            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { cabinetId }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        result = CallServiceWithResult(
                            client => client.GetRecentProfileTemplate(cabinetId));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    // The result recorded here is the one left from an earlier attempt, or null,
                    // because the failing attempt did not assign it.
                    retryContext.ExecutionResult = result;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = result;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            ITraceLogCallDecorator.Value.OnExit(callInfo, result);
            return result;
        }

        /// <inheritdoc />
        public void UpdateWriteTimeTicks(string localFileName, long writeTicks)
        {
            // The tick count is boxed into the argument array when the method is entered, so
            // decorators see the value exactly as passed in.
            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { localFileName, writeTicks }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // The tick value is forwarded as given; no conversion to or from a date
                        // happens in this method.
                        CallService(client => client.UpdateWriteTimeTicks(localFileName, writeTicks));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = null;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = null;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        /// <inheritdoc />
        public void UpdateAccessedTimeTicks(string localFileName, long accessedTicks)
        {
            // Mirrors UpdateWriteTimeTicks, differing only in the client method called and the
            // tick value passed.
            var callInfo = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { localFileName, accessedTicks }
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // Only the accessed-time update is sent, so a retry repeats the same value
                        // for the same file name.
                        CallService(client => client.UpdateAccessedTimeTicks(localFileName, accessedTicks));
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = null;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = null;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }


        /// <inheritdoc />
        public string GetBackupFolder()
        {
            // Null until an attempt returns a path; a swallowed failure on the first attempt with
            // no retry returns null.
            string result = null;

            // Array.Empty supplies a shared zero-length array, so decorators that read
            // MethodArguments get an empty array rather than null, without a new allocation per
            // call.
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = Array.Empty<object>()
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // The client call takes no arguments, so every retry is identical and only
                        // the decorators' decisions change the outcome.
                        result = CallServiceWithResult(
                            client => client.GetBackupFolder());
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = result;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = result;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            ITraceLogCallDecorator.Value.OnExit(callInfo, result);
            // The value comes from the last attempt that returned one.
            return result;
        }

        /// <inheritdoc />
        public string GetAttachmentsFolder()
        {
            // As in GetBackupFolder, null is returned when no attempt assigns a value.
            string result = null;

            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = Array.Empty<object>()
            };

            // Retry until the retry decorator returns false, which means that we don't need to retry.
            var retryContext = new RetryContext();
            do
            {
                Exception currentException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // Same argument-free client call pattern as GetBackupFolder, differing
                        // only in the folder requested.
                        result = CallServiceWithResult(
                            client => client.GetAttachmentsFolder());
                    }
                    catch (Exception exception)
                    {
                        currentException = exception;

                        var handleExceptionResult = ITraceLogCallDecorator.Value.OnException(callInfo, currentException);
                        if (!handleExceptionResult)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    currentException = exception;
                    retryContext.Exception = currentException;
                    retryContext.ExecutionResult = result;

                    var shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = currentException;
                retryContext.ExecutionResult = result;

                var shouldRetryResult = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                if (!shouldRetryResult) break;

            } while (true);

            ITraceLogCallDecorator.Value.OnExit(callInfo, result);
            // The returned path is whatever the last successful attempt produced, after trace
            // OnExit has seen it.
            return result;
        }
    }
}

/*
 * Wraps calls to a remote service client in a fixed set of decorator hooks, so that tracing, retry
 * and failure handling run around each call. Every public method builds a CallInformation
 * describing itself and its arguments, then loops through the same steps: it traces entry, invokes
 * the client through CallService or CallServiceWithResult, and lets the trace decorator either
 * absorb an exception or pass it on. After each attempt the restart decorator is asked whether to
 * run it again. The three OperationResult-returning methods nest that loop inside a second retry
 * loop governed by the unauthenticated decorator, and wrap both loops in a handler from the
 * connection-issue decorator. The decorators live in static Lazy fields shared by all instances
 * and are only reached through Value.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System;
using System.Reflection;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using System.ServiceModel;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        /// <summary>
        /// Returns the string last assigned from the client's CreateUniqueBackupFileForUser. The
        /// loop may call the client several times, and if no attempt completes before the restart
        /// decorator stops retrying, the result is null, the default of string.
        /// </summary>
        public string CreateUniqueBackupFileForUser(string userId, string fileName)
        {
            // Declared outside the loop so the value survives between attempts. A failed attempt
            // leaves it unchanged, so the retry context and the final return can carry an earlier
            // attempt's result or the default.
            string serviceCallResult = default;
            // Built once per call and handed to every hook. Method comes from reflection on the
            // running method and MethodArguments lists the arguments in parameter order, so
            // decorators can identify the operation without a per-method contract.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { userId, fileName }
            };
            // One context instance serves every attempt of this call. Its Exception and
            // ExecutionResult are overwritten before each ShouldRetry query.
            var retryContext = new RetryContext();
            bool shouldRetry;
            // Worked trace: attempt one throws, the trace decorator returns false so the exception
            // reaches the outer catch, and ShouldRetry returns true, so continue jumps to the
            // while test, which sees true and repeats. Attempt two succeeds, ShouldRetry is asked
            // with a null exception and returns false, and the loop ends. OnExit then runs once,
            // although OnEntry ran twice.
            do
            {
                // Reset at the top of each attempt so that a handled exception from a previous
                // attempt is not reported for a later attempt that succeeds.
                Exception decoratorCallException = null;
                try
                {
                    try
                    {
                        // Called inside the inner try on every attempt, so an exception from
                        // OnEntry itself takes the same handled-or-rethrown path as a service
                        // failure.
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        // The lambda receives a client object. serviceCallResult is replaced only
                        // if this call returns normally.
                        serviceCallResult = CallServiceWithResult(client =>
                          client.CreateUniqueBackupFileForUser(userId, fileName));

                    }
                    catch (Exception e)
                    {
                        decoratorCallException = e;
                        // The trace decorator decides whether the failure is swallowed. If it
                        // returns true, the exception stays recorded in decoratorCallException and
                        // control falls through to the ShouldRetry query after the try.
                        var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                        // The bare throw keeps the original stack trace and hands the exception to
                        // the outer catch, which consults the restart decorator.
                        if (!exceptionHandled)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    retryContext.Exception = e;
                    // This attempt did not reassign serviceCallResult, so the decorator sees the
                    // default or an earlier attempt's value.
                    retryContext.ExecutionResult = serviceCallResult;
                    // Only an exception the trace decorator did not handle reaches here. A true
                    // answer retries; a false answer lets the exception leave the method without
                    // OnExit being called.
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    // In a do-while, continue goes to the while condition, which reads the
                    // shouldRetry just set to true, so another attempt starts.
                    if (shouldRetry)
                        continue;

                    throw;
                }

                // Reached after a success or a handled failure. The exception is null in the first
                // case and the swallowed exception in the second, so the restart decorator can
                // still ask to retry a failure the trace decorator absorbed.
                retryContext.Exception = decoratorCallException;
                retryContext.ExecutionResult = serviceCallResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);

            // Runs only when the loop ends without an exception escaping, and receives the final
            // result.
            ITraceLogCallDecorator.Value.OnExit(callInformation, serviceCallResult);

            return serviceCallResult;
        }
        /// <summary>
        /// Same single-loop pattern as the per-user variant, with fileName as the only recorded and
        /// forwarded argument.
        /// </summary>
        public string CreateUniqueBackupFileForCurrentUser(string fileName)
        {
            string serviceCallResult = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fileName }
            };
            var retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                Exception decoratorCallException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        serviceCallResult = CallServiceWithResult(client =>
                          client.CreateUniqueBackupFileForCurrentUser(fileName));

                    }
                    catch (Exception e)
                    {
                        decoratorCallException = e;
                        var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                        if (!exceptionHandled)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    retryContext.Exception = e;
                    retryContext.ExecutionResult = serviceCallResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                retryContext.Exception = decoratorCallException;
                retryContext.ExecutionResult = serviceCallResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, serviceCallResult);

            return serviceCallResult;
        }
        /// <summary>
        /// Void form of the pattern: CallService is used instead of CallServiceWithResult, and null
        /// is passed as the result to the retry context and to OnExit.
        /// </summary>
        public void StartClearBackupFolderTimer()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            var retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                Exception decoratorCallException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        CallService(client =>
                        {
                            client.StartClearBackupFolderTimer();
                        });

                    }
                    catch (Exception e)
                    {
                        decoratorCallException = e;
                        var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                        if (!exceptionHandled)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    retryContext.Exception = e;
                    retryContext.ExecutionResult = null;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                retryContext.Exception = decoratorCallException;
                retryContext.ExecutionResult = null;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);

            // OnExit gets null because there is no return value. As in the other methods, it is
            // skipped when an exception escapes the loop.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
        /// <summary>
        /// Boolean getter in the single-loop pattern. If the restart decorator ends the loop after
        /// a handled failure with no earlier success, the method returns false, the default of
        /// bool.
        /// </summary>
        public bool GetDontShowStampConflictDialog()
        {
            bool serviceCallResult = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            var retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                Exception decoratorCallException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        serviceCallResult = CallServiceWithResult(client =>
                          client.GetDontShowStampConflictDialog());

                    }
                    catch (Exception e)
                    {
                        decoratorCallException = e;
                        var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                        if (!exceptionHandled)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    retryContext.Exception = e;
                    retryContext.ExecutionResult = serviceCallResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                retryContext.Exception = decoratorCallException;
                retryContext.ExecutionResult = serviceCallResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, serviceCallResult);

            return serviceCallResult;
        }
        /// <summary>
        /// Forwards value to the client's setter. The value is also recorded in MethodArguments, so
        /// hooks can see what was being set.
        /// </summary>
        public void SetDontShowStampConflictDialog(bool value)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { value }
            };
            var retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                Exception decoratorCallException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        CallService(client =>
                        {
                            client.SetDontShowStampConflictDialog(value);
                        });

                    }
                    catch (Exception e)
                    {
                        decoratorCallException = e;
                        var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                        if (!exceptionHandled)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    retryContext.Exception = e;
                    retryContext.ExecutionResult = null;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                retryContext.Exception = decoratorCallException;
                retryContext.ExecutionResult = null;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
        public OnConflictBehavior? GetOnConflictDefaultBehavior()
        {
            // The result type is nullable, so a call that ends without any successful attempt
            // returns null rather than an enum member.
            OnConflictBehavior? serviceCallResult = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            var retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                Exception decoratorCallException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        serviceCallResult = CallServiceWithResult(client =>
                          client.GetOnConflictDefaultBehavior());

                    }
                    catch (Exception e)
                    {
                        decoratorCallException = e;
                        var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                        if (!exceptionHandled)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    retryContext.Exception = e;
                    retryContext.ExecutionResult = serviceCallResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                retryContext.Exception = decoratorCallException;
                retryContext.ExecutionResult = serviceCallResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, serviceCallResult);

            return serviceCallResult;
        }
        /// <summary>
        /// Setter counterpart of GetOnConflictDefaultBehavior. A null defaultBehavior is recorded
        /// and passed to the client as is.
        /// </summary>
        public void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { defaultBehavior }
            };
            var retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                Exception decoratorCallException = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);

                        CallService(client =>
                        {
                            client.SetConflictDefaultBehavior(defaultBehavior);
                        });

                    }
                    catch (Exception e)
                    {
                        decoratorCallException = e;
                        var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                        if (!exceptionHandled)
                            throw;
                    }
                }
                catch (Exception e)
                {
                    retryContext.Exception = e;
                    retryContext.ExecutionResult = null;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                        continue;

                    throw;
                }

                retryContext.Exception = decoratorCallException;
                retryContext.ExecutionResult = null;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
        /// <summary>
        /// Adds two outer layers to the pattern: a retry loop steered by the unauthenticated
        /// decorator, and a final catch owned by the connection-issue decorator. The client is
        /// always called with false as its third argument, and callers of this method cannot change
        /// it.
        /// </summary>
        public OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber)
        {
            // Starts as null. Because the connection-issue catch can swallow an exception, callers
            // may receive null or the result of an earlier attempt.
            OperationResult<NdVersionInformation> serviceCallResult = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentId, versionNumber }
            };
            // Everything that can throw sits inside this try, so any exception the two retry loops
            // do not resolve ends with the connection-issue decorator.
            try
            {
                // Declared outside both loops so that, once the inner loop ends, it still holds
                // the last attempt's handled exception or null, which is then shown to the
                // unauthenticated decorator.
                Exception decoratorCallException = null;
                // Created once per method call and shared by all outer passes, unlike the inner
                // retryContext.
                var unauthenticatedRetryContext = new RetryContext();
                bool shouldRetryUnauthenticated;
                do
                {
                    try
                    {
                        // A fresh context for each outer pass, so the restart decorator starts
                        // from an empty context whenever the unauthenticated decorator asks for
                        // another pass.
                        var retryContext = new RetryContext();
                        bool shouldRetry;
                        do
                        {
                            // Cleared per inner attempt. It is assigned rather than declared here
                            // so that the outer loop can still read it.
                            decoratorCallException = null;
                            try
                            {
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    serviceCallResult = CallServiceWithResult(client =>
                                      client.GetVersionInfo(documentId, versionNumber, false));

                                }
                                catch (Exception e)
                                {
                                    decoratorCallException = e;
                                    var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                                    if (!exceptionHandled)
                                        throw;
                                }
                            }
                            catch (Exception e)
                            {
                                retryContext.Exception = e;
                                retryContext.ExecutionResult = serviceCallResult;
                                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                                if (shouldRetry)
                                    continue;

                                throw;
                            }

                            retryContext.Exception = decoratorCallException;
                            retryContext.ExecutionResult = serviceCallResult;
                            shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                        } while (shouldRetry);
                    }
                    catch (Exception e)
                    {
                        // Reached when the restart loop gave up and rethrew. The unauthenticated
                        // decorator gets that same exception and the latest result.
                        unauthenticatedRetryContext.Exception = e;
                        unauthenticatedRetryContext.ExecutionResult = serviceCallResult;
                        shouldRetryUnauthenticated =
                            IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation,
                                unauthenticatedRetryContext);
                        // continue re-tests the outer while with true, so the whole inner restart
                        // loop runs again with a new context, OnEntry included.
                        if (shouldRetryUnauthenticated)
                            continue;

                        // This rethrow is caught by the outermost catch, so it only leaves the
                        // method if the connection-issue decorator does not handle it.
                        throw;
                    }

                    // After the inner loop finishes normally, the unauthenticated decorator still
                    // decides whether to run it again, seeing the last handled exception or null.
                    unauthenticatedRetryContext.Exception = decoratorCallException;
                    unauthenticatedRetryContext.ExecutionResult = serviceCallResult;
                    shouldRetryUnauthenticated =
                        IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation,
                            unauthenticatedRetryContext);
                } while (shouldRetryUnauthenticated);
            }
            catch (Exception e)
            {
                // If the decorator reports the exception handled, the method does not throw; it
                // goes on to both OnExit calls with whatever serviceCallResult holds. Otherwise
                // the exception leaves the method and neither OnExit runs.
                var exceptionHandled = IOperationConnectionIssueDecorator.Value.OnException(callInformation, e);
                if (!exceptionHandled)
                    throw;
            }

            // The connection-issue exit runs before the trace exit, on both the success path and
            // the handled-failure path.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, serviceCallResult);

            // The trace exit gets the same result. By this point OnEntry may have run several
            // times across both loops, but OnExit runs once.
            ITraceLogCallDecorator.Value.OnExit(callInformation, serviceCallResult);

            return serviceCallResult;
        }
        /// <summary>
        /// Same three-layer pattern as GetVersionInfo. All four arguments, including the defaulted
        /// flag, are recorded and forwarded to the client in the same order.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocument(
            StorageItemVersionInfo info,
            ObtainDocumentMode mode,
            ObtainProcessInitializedPlace obtainProcessInitializedPlace,
            bool isObtainingFormIndependentProcess = false)
        {
            // Defaults to null, which is what the caller receives if the connection-issue
            // decorator handles a failure before any attempt completed.
            OperationResult<ObtainDocumentResult> serviceCallResult = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { info, mode, obtainProcessInitializedPlace, isObtainingFormIndependentProcess }
            };
            try
            {
                Exception decoratorCallException = null;
                var unauthenticatedRetryContext = new RetryContext();
                bool shouldRetryUnauthenticated;
                do
                {
                    try
                    {
                        var retryContext = new RetryContext();
                        bool shouldRetry;
                        do
                        {
                            decoratorCallException = null;
                            try
                            {
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    // Each inner and outer pass sends the same info, mode and
                                    // flags, because nothing in the loops alters them between
                                    // attempts.
                                    serviceCallResult = CallServiceWithResult(client =>
                                      client.ObtainDocument(info, mode, obtainProcessInitializedPlace, isObtainingFormIndependentProcess));

                                }
                                catch (Exception e)
                                {
                                    decoratorCallException = e;
                                    var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                                    if (!exceptionHandled)
                                        throw;
                                }
                            }
                            catch (Exception e)
                            {
                                retryContext.Exception = e;
                                retryContext.ExecutionResult = serviceCallResult;
                                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                                if (shouldRetry)
                                    continue;

                                throw;
                            }

                            retryContext.Exception = decoratorCallException;
                            retryContext.ExecutionResult = serviceCallResult;
                            shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                        } while (shouldRetry);
                    }
                    catch (Exception e)
                    {
                        unauthenticatedRetryContext.Exception = e;
                        unauthenticatedRetryContext.ExecutionResult = serviceCallResult;
                        shouldRetryUnauthenticated =
                            IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation,
                                unauthenticatedRetryContext);
                        if (shouldRetryUnauthenticated)
                            continue;

                        throw;
                    }

                    unauthenticatedRetryContext.Exception = decoratorCallException;
                    unauthenticatedRetryContext.ExecutionResult = serviceCallResult;
                    shouldRetryUnauthenticated =
                        IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation,
                            unauthenticatedRetryContext);
                } while (shouldRetryUnauthenticated);
            }
            catch (Exception e)
            {
                var exceptionHandled = IOperationConnectionIssueDecorator.Value.OnException(callInformation, e);
                if (!exceptionHandled)
                    throw;
            }

            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, serviceCallResult);

            ITraceLogCallDecorator.Value.OnExit(callInformation, serviceCallResult);

            return serviceCallResult;
        }
        /// <summary>
        /// Same three-layer pattern, recording and forwarding the single info argument to the
        /// client's ObtainDocumentAttachment.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info)
        {
            OperationResult<ObtainDocumentResult> serviceCallResult = default;
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { info }
            };
            try
            {
                Exception decoratorCallException = null;
                var unauthenticatedRetryContext = new RetryContext();
                bool shouldRetryUnauthenticated;
                do
                {
                    try
                    {
                        var retryContext = new RetryContext();
                        bool shouldRetry;
                        do
                        {
                            decoratorCallException = null;
                            try
                            {
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);

                                    serviceCallResult = CallServiceWithResult(client =>
                                      client.ObtainDocumentAttachment(info));

                                }
                                catch (Exception e)
                                {
                                    decoratorCallException = e;
                                    var exceptionHandled = ITraceLogCallDecorator.Value.OnException(callInformation, decoratorCallException);
                                    if (!exceptionHandled)
                                        throw;
                                }
                            }
                            catch (Exception e)
                            {
                                retryContext.Exception = e;
                                retryContext.ExecutionResult = serviceCallResult;
                                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                                if (shouldRetry)
                                    continue;

                                throw;
                            }

                            retryContext.Exception = decoratorCallException;
                            retryContext.ExecutionResult = serviceCallResult;
                            shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                        } while (shouldRetry);
                    }
                    catch (Exception e)
                    {
                        unauthenticatedRetryContext.Exception = e;
                        unauthenticatedRetryContext.ExecutionResult = serviceCallResult;
                        shouldRetryUnauthenticated =
                            IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation,
                                unauthenticatedRetryContext);
                        if (shouldRetryUnauthenticated)
                            continue;

                        throw;
                    }

                    unauthenticatedRetryContext.Exception = decoratorCallException;
                    unauthenticatedRetryContext.ExecutionResult = serviceCallResult;
                    shouldRetryUnauthenticated =
                        IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation,
                            unauthenticatedRetryContext);
                } while (shouldRetryUnauthenticated);
            }
            catch (Exception e)
            {
                var exceptionHandled = IOperationConnectionIssueDecorator.Value.OnException(callInformation, e);
                if (!exceptionHandled)
                    throw;
            }

            // Same exit order as the other two three-layer methods: the connection-issue exit,
            // then the trace exit, then the return.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, serviceCallResult);

            ITraceLogCallDecorator.Value.OnExit(callInformation, serviceCallResult);

            return serviceCallResult;
        }

        /// <summary>
        /// Static Lazy holders shared by every instance of the class. Each hook is reached through
        /// Value, which creates the decorator on first access rather than when the field is set.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator;
        /// <summary>
        /// Consulted after each attempt in every method, through ShouldRetry with the current
        /// restart context, to decide whether to repeat that attempt.
        /// </summary>
        private static Lazy<IRestartHostDecorator> IRestartHostDecorator;
        /// <summary>
        /// Used only by the three OperationResult-returning methods, to decide whether the whole
        /// inner restart loop runs again.
        /// </summary>
        private static Lazy<IOperationUnauthenticatedDecorator> IOperationUnauthenticatedDecorator;
        /// <summary>
        /// Also used only by those three methods, as the last handler for escaping exceptions and
        /// as an exit hook that runs before the trace exit.
        /// </summary>
        private static Lazy<IOperationConnectionIssueDecorator> IOperationConnectionIssueDecorator;
    }
}

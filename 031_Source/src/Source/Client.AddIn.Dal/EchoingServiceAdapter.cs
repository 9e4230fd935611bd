/*
 * Wraps each call to the echoing service client in a fixed chain of decorator hooks that log the
 * call and decide whether to run it again. Every public method builds a CallInformation from this
 * instance, the running method and its arguments. It then runs the trace decorator's OnEntry,
 * calls the client through CallService, CallServiceWithResult or a private async helper, and
 * passes a RetryContext to IRestartHostDecorator to decide whether to repeat the attempt. The
 * three methods that return OperationResult add two outer layers: a loop driven by
 * IOperationUnauthenticatedDecorator around the restart loop, and an
 * IOperationConnectionIssueDecorator handler that may swallow any exception that escapes both
 * loops. OnExit hooks run once, and only when the loops end without a rethrow.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        #region Logged methods

        /// <summary>
        /// Returns the service's DocumentEchoInfo for filePath, repeating the call while the
        /// restart decorator asks for it. If the trace decorator's OnException returns true, the
        /// exception is swallowed. The method can then return the default DocumentEchoInfo or the
        /// value from an earlier attempt, depending on what ShouldRetry decides next.
        /// </summary>
        public DocumentEchoInfo GetFreshDocumentEchoInfo(string filePath)
        {
            // Holds the default until a call returns. It is not reset between attempts, so an
            // attempt that throws leaves the previous attempt's value in place.
            DocumentEchoInfo result = default(DocumentEchoInfo);
            // Built once and passed unchanged to every hook on every attempt, so all hooks see the
            // same instance, method and argument array.
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   filePath
                }
            };
            // Shared by the inner catch, the outer catch and the bottom of the loop. It tells
            // ShouldRetry what the current attempt ended with.
            Exception capturedException;
            // Created once outside the loop, so the same context object is handed to ShouldRetry
            // on every attempt and every outcome.
            RetryContext retryContext = new RetryContext();
            bool mustRepeat;
            // One pass per attempt. The loop ends only when ShouldRetry returns false after an
            // attempt that did not end in a rethrow.
            do
            {
                try
                {
                    // Cleared on each pass so that an exception swallowed in an earlier attempt is
                    // not reported for a later successful one.
                    capturedException = null;
                    try
                    {
                        // OnEntry runs on every attempt, but OnExit below runs only once. A call
                        // that is repeated twice therefore logs two entries and one exit.
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        {
                            // The lambda closes over this block-local copy rather than over the
                            // parameter.
                            string filePathArg = filePath;
                            // Every CallService and CallServiceWithResult call in this class
                            // passes null as the second argument.
                            result = CallServiceWithResult(client => client.GetFreshDocumentEchoInfo(filePathArg), null);
                        }
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        // If OnException returns true, the exception is swallowed: control falls
                        // out of both try blocks with capturedException still set, and ShouldRetry
                        // at the bottom of the loop sees it. If it returns false, the rethrow
                        // lands in the outer catch.
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Reached when the trace decorator declined to handle the exception, or when
                    // OnException itself threw.
                    capturedException = e;
                    retryContext.Exception = capturedException;
                    // After a throw, result still holds the previous attempt's value or the
                    // default, because the failing call never assigned it.
                    retryContext.ExecutionResult = result;

                    // A true answer repeats the attempt. Continue in a do-while jumps to the while
                    // test, and mustRepeat is already true, so the body runs again.
                    mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (mustRepeat)
                    {
                        continue;
                    }

                    // Rethrows with the original stack. OnExit is then never called for this
                    // invocation.
                    throw;
                }
                // Reached after a successful call, where capturedException is null, or after the
                // trace decorator swallowed an exception.
                retryContext.Exception = capturedException;
                retryContext.ExecutionResult = result;

                // ShouldRetry is called even after a successful call, with Exception null and the
                // returned value in ExecutionResult. The loop repeats whenever it returns true.
                mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (mustRepeat);
            // Receives the final result, which after a swallowed exception may be the default or
            // an earlier attempt's value.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Sends the user id, local path and state to the service and returns its OperationResult.
        /// Three layers surround the call. The innermost loop repeats while IRestartHostDecorator
        /// asks, and the middle loop reruns that whole restart loop while
        /// IOperationUnauthenticatedDecorator asks. The outer catch lets
        /// IOperationConnectionIssueDecorator swallow anything that escapes both loops.
        /// </summary>
        public OperationResult<DocumentEchoInfo> UpdateDocumentState(string userId, string localPath, Client.COM.States.EchoingFileState state)
        {
            // Never reset between attempts or layers. Whatever it holds when the loops end, or
            // when the connection decorator swallows an exception, is what the method returns.
            OperationResult<DocumentEchoInfo> result = default(OperationResult<DocumentEchoInfo>);
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   userId,
                   localPath,
                   state
                }
            };
            // Shared by all three layers, so after the inner loop ends the middle loop reads the
            // value left by the last inner attempt.
            Exception capturedException;
            try
            {
                RetryContext restartRetryContext;
                bool mustRestart;
                // Created once for the whole call and reused by every unauthenticated-retry
                // decision.
                RetryContext retryContext = new RetryContext();
                bool mustRepeat;
                do
                {
                    try
                    {
                        // Reset before the inner loop starts; the inner loop resets it again on
                        // each of its own attempts.
                        capturedException = null;
                        // Recreated at the start of each middle-loop pass. Restart decisions
                        // therefore start from a fresh context after every unauthenticated retry,
                        // while retryContext persists for the whole call.
                        restartRetryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                capturedException = null;
                                try
                                {
                                    // Runs on every innermost attempt of every middle pass,
                                    // whereas OnExit runs once at the end.
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    {
                                        string userIdArg = userId;
                                        string localPathArg = localPath;
                                        var stateArg = state;
                                        // The lambda closes over these block-local copies rather
                                        // than over the parameters.
                                        result = CallServiceWithResult(client => client.UpdateDocumentState(userIdArg, localPathArg, stateArg), null);
                                    }
                                }
                                catch (Exception e)
                                {
                                    capturedException = e;
                                    // Returning true swallows the exception and leaves
                                    // capturedException set, so both the restart and the
                                    // unauthenticated ShouldRetry calls below see it.
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Reached when the trace decorator rethrew or when OnException
                                // itself threw.
                                capturedException = e;
                                restartRetryContext.Exception = capturedException;
                                restartRetryContext.ExecutionResult = result;

                                // A true answer reruns the inner attempt. Continue jumps to the
                                // while test with mustRestart already true.
                                mustRestart = IRestartHostDecorator.Value.ShouldRetry(callInformation, restartRetryContext);
                                if (mustRestart)
                                {
                                    continue;
                                }

                                // Propagates to the middle catch, where the unauthenticated
                                // decorator can repeat the whole restart loop.
                                throw;
                            }
                            restartRetryContext.Exception = capturedException;
                            restartRetryContext.ExecutionResult = result;

                            // Also called after success or a swallowed exception; the inner loop
                            // exits when it returns false.
                            mustRestart = IRestartHostDecorator.Value.ShouldRetry(callInformation, restartRetryContext);
                        } while (mustRestart);
                    }
                    catch (Exception e)
                    {
                        // Reached when the restart decorator declined to repeat an exception that
                        // was thrown.
                        capturedException = e;
                        retryContext.Exception = capturedException;
                        retryContext.ExecutionResult = result;

                        // A true answer starts a new middle pass, which begins with a fresh
                        // restartRetryContext and a new inner loop.
                        mustRepeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
                        if (mustRepeat)
                        {
                            continue;
                        }

                        // Propagates to the outermost catch, where the connection-issue decorator
                        // decides whether to swallow it.
                        throw;
                    }
                    // Here capturedException holds what the last inner attempt left: null on
                    // success, or the exception the trace decorator swallowed.
                    retryContext.Exception = capturedException;
                    retryContext.ExecutionResult = result;

                    // Also called after a normal finish. The method leaves this loop only once it
                    // returns false.
                    mustRepeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
                } while (mustRepeat);
            }
            catch (Exception e)
            {
                capturedException = e;
                // True swallows the exception. The method then runs the OnExit hooks and returns
                // result as it stands, which is the default if no call ever returned.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, capturedException))
                {
                    throw;
                }
            }
            // The connection decorator's OnExit runs before the trace decorator's. Both are
            // skipped when an exception escapes this method.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Starts the asynchronous service call and returns its Task without awaiting it. The
        /// lambda closes over the parameter directly.
        /// </summary>
        private Task CreateEmailWithDocumentsLinksInternal(List<DocumentLinkInfo> documentLinksInfo)
            => CallServiceAsync(client => client.CreateEmailWithDocumentsLinksAsync(documentLinksInfo));

        /// <summary>
        /// Wraps the helper in the trace and restart hooks. Nothing here awaits the Task, so the
        /// hooks and the retry loop see only exceptions thrown before the Task is returned.
        /// Failures inside the Task reach whoever awaits it.
        /// </summary>
        public Task CreateEmailWithDocumentsLinks(List<DocumentLinkInfo> documentLinksInfo)
        {
            // Stays null until the helper returns a Task. If the trace decorator swallows an
            // exception and ShouldRetry then declines, the method returns null.
            Task result = default(Task);
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   documentLinksInfo
                }
            };
            Exception capturedException;
            RetryContext retryContext = new RetryContext();
            bool mustRepeat;
            do
            {
                try
                {
                    capturedException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // Result is the Task itself, so OnExit and ExecutionResult receive the
                        // Task object rather than the outcome of creating the email.
                        result = CreateEmailWithDocumentsLinksInternal(documentLinksInfo);
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    capturedException = e;
                    retryContext.Exception = capturedException;
                    retryContext.ExecutionResult = result;

                    // A true answer calls the helper again, which starts a new Task.
                    mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (mustRepeat)
                    {
                        continue;
                    }

                    throw;
                }
                retryContext.Exception = capturedException;
                retryContext.ExecutionResult = result;

                // On success ShouldRetry sees the Task as ExecutionResult, and that Task may still
                // be running.
                mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (mustRepeat);
            // Logs the Task object as the result, whatever state it is in at this point.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Passes the attachment list to the service with no return value. The call runs under the
        /// same single trace-and-restart loop as GetFreshDocumentEchoInfo.
        /// </summary>
        public void CreateEmailWithDocumentsAttachments(List<EmailDocumentAttachmentInfo> documentsInfo)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   documentsInfo
                }
            };
            Exception capturedException;
            RetryContext retryContext = new RetryContext();
            bool mustRepeat;
            do
            {
                try
                {
                    capturedException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        {
                            var documentsInfoArg = documentsInfo;
                            CallService(client => client.CreateEmailWithDocumentsAttachments(documentsInfoArg), null);
                        }
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    capturedException = e;
                    retryContext.Exception = capturedException;
                    // With no return value, ExecutionResult is always null here, so the retry
                    // context carries only the exception.
                    retryContext.ExecutionResult = null;

                    mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (mustRepeat)
                    {
                        continue;
                    }

                    throw;
                }
                retryContext.Exception = capturedException;
                // On success both Exception and ExecutionResult are null when ShouldRetry is
                // called.
                retryContext.ExecutionResult = null;

                mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (mustRepeat);
            // OnExit gets null as the result because there is no return value.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Hands the temporary file path and its DocumentEchoInfo to the service. Like the other
        /// void methods, it repeats while IRestartHostDecorator asks and reports null as the
        /// result.
        /// </summary>
        public void CreateEmailWithDownloadedDocument(string tempFilePath, DocumentEchoInfo echoInfo)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   tempFilePath,
                   echoInfo
                }
            };
            Exception capturedException;
            RetryContext retryContext = new RetryContext();
            bool mustRepeat;
            do
            {
                try
                {
                    capturedException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        {
                            string tempFilePathArg = tempFilePath;
                            var echoInfoArg = echoInfo;
                            CallService(client => client.CreateEmailWithDownloadedDocument(tempFilePathArg, echoInfoArg), null);
                        }
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    capturedException = e;
                    retryContext.Exception = capturedException;
                    retryContext.ExecutionResult = null;

                    // An exception that the trace decorator did not swallow is repeated only if
                    // the restart decorator agrees. Otherwise it is rethrown to the caller and no
                    // OnExit is logged.
                    mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (mustRepeat)
                    {
                        continue;
                    }

                    throw;
                }
                retryContext.Exception = capturedException;
                retryContext.ExecutionResult = null;

                mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (mustRepeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Sends both lists in one service call, under the same single restart loop as the other
        /// void methods.
        /// </summary>
        public void CreateEmailWithDocumentsAttachmentsAndLinks(List<EmailDocumentAttachmentInfo> documentsInfo, List<DocumentLinkInfo> documentLinksInfo)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   documentsInfo,
                   documentLinksInfo
                }
            };
            Exception capturedException;
            RetryContext retryContext = new RetryContext();
            bool mustRepeat;
            do
            {
                try
                {
                    capturedException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        {
                            var documentsInfoArg = documentsInfo;
                            var documentLinksInfoArg = documentLinksInfo;
                            // Both block-local copies are captured by the lambda, and a null list
                            // is passed to the client as it is.
                            CallService(client => client.CreateEmailWithDocumentsAttachmentsAndLinks(documentsInfoArg, documentLinksInfoArg), null);
                        }
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    capturedException = e;
                    retryContext.Exception = capturedException;
                    retryContext.ExecutionResult = null;

                    // Same restart decision as the other void methods, with ExecutionResult null.
                    mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (mustRepeat)
                    {
                        continue;
                    }

                    throw;
                }
                retryContext.Exception = capturedException;
                retryContext.ExecutionResult = null;

                mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (mustRepeat);
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// Fetches the GrantAccessRequestInfo for a resource, passing operationId as given (null by
        /// default). It uses the same three layers as UpdateDocumentState.
        /// </summary>
        public OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId = null)
        {
            OperationResult<GrantAccessRequestInfo> result = default(OperationResult<GrantAccessRequestInfo>);
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   resourceId,
                   operationId
                }
            };
            Exception capturedException;
            try
            {
                RetryContext restartRetryContext;
                bool mustRestart;
                RetryContext retryContext = new RetryContext();
                bool mustRepeat;
                do
                {
                    try
                    {
                        capturedException = null;
                        // A fresh restart context for each unauthenticated-retry pass.
                        restartRetryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                capturedException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    {
                                        string resourceIdArg = resourceId;
                                        string operationIdArg = operationId;
                                        // The lambda closes over these block-local copies, and a
                                        // null operationId is passed on unchanged.
                                        result = CallServiceWithResult(client => client.GetGrantAccessRequestInfo(resourceIdArg, operationIdArg), null);
                                    }
                                }
                                catch (Exception e)
                                {
                                    capturedException = e;
                                    // True swallows the exception, so both ShouldRetry calls see
                                    // it in their context and result keeps its earlier value.
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                capturedException = e;
                                restartRetryContext.Exception = capturedException;
                                restartRetryContext.ExecutionResult = result;

                                // A true answer reruns only the innermost call, not the middle
                                // pass.
                                mustRestart = IRestartHostDecorator.Value.ShouldRetry(callInformation, restartRetryContext);
                                if (mustRestart)
                                {
                                    continue;
                                }

                                throw;
                            }
                            restartRetryContext.Exception = capturedException;
                            restartRetryContext.ExecutionResult = result;

                            mustRestart = IRestartHostDecorator.Value.ShouldRetry(callInformation, restartRetryContext);
                        } while (mustRestart);
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        retryContext.Exception = capturedException;
                        retryContext.ExecutionResult = result;

                        // Each true answer reruns the whole inner restart loop. For example, two
                        // unauthenticated passes whose restart loops each run three attempts make
                        // six service calls and six OnEntry logs.
                        mustRepeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
                        if (mustRepeat)
                        {
                            continue;
                        }

                        throw;
                    }
                    retryContext.Exception = capturedException;
                    retryContext.ExecutionResult = result;

                    mustRepeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
                } while (mustRepeat);
            }
            catch (Exception e)
            {
                capturedException = e;
                // True swallows the escaped exception, and the method returns the result as it
                // stands.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, capturedException))
                {
                    throw;
                }
            }
            // Skipped, like the trace OnExit, when the connection decorator rethrows.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Same three-layer structure as GetGrantAccessRequestInfo. It is keyed by a cabinet id and
        /// a parent attribute value, with the child attribute value optional and null by default.
        /// </summary>
        public OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            OperationResult<GrantAccessRequestInfo> result = default(OperationResult<GrantAccessRequestInfo>);
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   cabinetId,
                   parentAttributeValue,
                   childAttributeValue
                }
            };
            Exception capturedException;
            try
            {
                RetryContext restartRetryContext;
                bool mustRestart;
                RetryContext retryContext = new RetryContext();
                bool mustRepeat;
                do
                {
                    try
                    {
                        capturedException = null;
                        // A fresh restart context for each unauthenticated-retry pass, while
                        // retryContext spans the whole call.
                        restartRetryContext = new RetryContext();
                        do
                        {
                            try
                            {
                                capturedException = null;
                                try
                                {
                                    ITraceLogCallDecorator.Value.OnEntry(callInformation);
                                    {
                                        string cabinetIdArg = cabinetId;
                                        string parentAttributeValueArg = parentAttributeValue;
                                        string childAttributeValueArg = childAttributeValue;
                                        // The lambda closes over these block-local copies, and a
                                        // null childAttributeValue is passed on unchanged.
                                        result = CallServiceWithResult(client => client.GetWorkspaceGrantAccessRequestInfo(cabinetIdArg, parentAttributeValueArg, childAttributeValueArg), null);
                                    }
                                }
                                catch (Exception e)
                                {
                                    capturedException = e;
                                    if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                                    {
                                        throw;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                capturedException = e;
                                restartRetryContext.Exception = capturedException;
                                restartRetryContext.ExecutionResult = result;

                                // A true answer reruns the innermost call through continue, with
                                // mustRestart already true.
                                mustRestart = IRestartHostDecorator.Value.ShouldRetry(callInformation, restartRetryContext);
                                if (mustRestart)
                                {
                                    continue;
                                }

                                throw;
                            }
                            restartRetryContext.Exception = capturedException;
                            restartRetryContext.ExecutionResult = result;

                            mustRestart = IRestartHostDecorator.Value.ShouldRetry(callInformation, restartRetryContext);
                        } while (mustRestart);
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        retryContext.Exception = capturedException;
                        retryContext.ExecutionResult = result;

                        // A true answer starts a new middle pass with a new inner restart loop.
                        mustRepeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
                        if (mustRepeat)
                        {
                            continue;
                        }

                        throw;
                    }
                    retryContext.Exception = capturedException;
                    retryContext.ExecutionResult = result;

                    mustRepeat = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
                } while (mustRepeat);
            }
            catch (Exception e)
            {
                capturedException = e;
                // True swallows the exception, and the method returns result, which is the default
                // if no call returned.
                if (!IOperationConnectionIssueDecorator.Value.OnException(callInformation, capturedException))
                {
                    throw;
                }
            }
            // Connection-issue OnExit first, then trace OnExit, both with the same result.
            IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Sends the file name and the boolean locker state to the service under the single
        /// trace-and-restart loop. Nothing is returned.
        /// </summary>
        public void UpdateIndependentProcessLocker(string fileName, bool independentProcessLockerState)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                   fileName,
                   independentProcessLockerState
                }
            };
            Exception capturedException;
            RetryContext retryContext = new RetryContext();
            bool mustRepeat;
            do
            {
                try
                {
                    capturedException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        {
                            string fileNameArg = fileName;
                            bool lockerStateArg = independentProcessLockerState;
                            // The lambda closes over the block-local copies fileNameArg and
                            // lockerStateArg.
                            CallService(client => client.UpdateIndependentProcessLocker(fileNameArg, lockerStateArg), null);
                        }
                    }
                    catch (Exception e)
                    {
                        capturedException = e;
                        if (!ITraceLogCallDecorator.Value.OnException(callInformation, capturedException))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    capturedException = e;
                    retryContext.Exception = capturedException;
                    retryContext.ExecutionResult = null;

                    // Repeats the call when the restart decorator returns true. Otherwise the
                    // exception is rethrown to the caller.
                    mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (mustRepeat)
                    {
                        continue;
                    }

                    throw;
                }
                retryContext.Exception = capturedException;
                retryContext.ExecutionResult = null;

                mustRepeat = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (mustRepeat);
            // Runs once after the loop ends, with null because there is no return value.
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        #endregion
    }
}

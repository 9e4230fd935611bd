/*
 * Forwards file-explorer, email-location, column-setting and membership requests to a service
 * client through the base class's CallService and CallServiceWithResult helpers. Each public
 * method first builds a CallInformation recording this instance, the running method and its
 * arguments, which every decorator call receives. It then runs through CallWithTrace or
 * CallWithConnectionIssueHandling, and both reach CallWithRestartHostRetry. That method logs
 * entry, runs the call, lets the trace decorator absorb exceptions and asks the restart-host
 * decorator whether to repeat. The connection-issue path adds an outer retry loop driven by the
 * unauthenticated decorator and lets the connection-issue decorator swallow failures.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.AddIn.Dal;

public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
{
    public OperationResult<StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData)
    {
        // GetCurrentMethod is evaluated inside this method, so decorators see CreateDocumentCopy
        // and its argument rather than the helper that runs the call.
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = new object[] { copyDocumentRequestData }
        };

        // On the connection-issue path, a failure the decorator handles is not thrown; the caller
        // instead gets whatever result held, which is null if no attempt returned a value.
        return CallWithConnectionIssueHandling(callInformation,
            () => CallServiceWithResult(client => client.CreateDocumentCopy(copyDocumentRequestData)));
    }

    public void SaveEmailLocationsMetadata(string emailId,
        List<LocationModel> locationsMetadata,
        bool treatAsOutgoing)
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = new object[] { emailId, locationsMetadata, treatAsOutgoing }
        };

        // The service call returns nothing, so the lambda returns null to fit the generic helper
        // with TResult as object.
        CallWithTrace<object>(callInformation, () =>
        {
            CallService(client => client.SaveEmailLocationsMetadata(emailId, locationsMetadata, treatAsOutgoing));
            return null;
        });
    }

    public ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId)
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = new object[] { emailId }
        };

        // The trace-only path has no connection-issue handling, so an exception that neither the
        // trace nor the restart-host decorator absorbs reaches the caller.
        return CallWithTrace(callInformation,
            () => CallServiceWithResult(client => client.GetEmailLocationsMetadata(emailId)));
    }

    public List<string> GetIdsOfEmailsToSave()
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = Array.Empty<object>()
        };

        return CallWithTrace(callInformation,
            () => CallServiceWithResult(client => client.GetIdsOfEmailsToSave()));
    }

    public void DeleteEmailLocationsMetadata(string emailId)
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = new object[] { emailId }
        };

        CallWithTrace<object>(callInformation, () =>
        {
            CallService(client => client.DeleteEmailLocationsMetadata(emailId));
            return null;
        });
    }

    public OperationResult<List<CustomProfileColumnInfo>> GetColumnsSettingForView(
        CustomColumnsViewType customColumnsViewType,
        VersionCustomColumnType versionCustomColumnType,
        bool includePathColumn = false)
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = new object[] { customColumnsViewType, versionCustomColumnType, includePathColumn }
        };

        return CallWithConnectionIssueHandling(callInformation,
            () => CallServiceWithResult(client => client.GetColumnsSettingForView(customColumnsViewType, versionCustomColumnType, includePathColumn)));
    }

    public List<CustomProfileColumnInfo> GetDefaultColumnsForView(CustomColumnsViewType customColumnsViewType,
        VersionCustomColumnType versionCustomColumnType,
        bool includePathColumn = false)
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = new object[] { customColumnsViewType, versionCustomColumnType, includePathColumn }
        };

        return CallWithTrace(callInformation,
            () => CallServiceWithResult(client => client.GetDefaultColumnsForView(customColumnsViewType, versionCustomColumnType, includePathColumn)));
    }

    public OperationResult<string> GetCurrentUserId()
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = Array.Empty<object>()
        };

        return CallWithConnectionIssueHandling(callInformation,
            () => CallServiceWithResult(client => client.GetCurrentUserId()));
    }

    /// <summary>
    /// A null operationId is passed to the client unchanged and is also recorded as the call's only
    /// argument.
    /// </summary>
    public OperationResult<MembershipModel> GetMembership(string operationId = null)
    {
        var callInformation = new DecoratorAddin.Decorators.CallInformation()
        {
            Instance = this,
            Method = System.Reflection.MethodBase.GetCurrentMethod(),
            MethodArguments = new object[] { operationId }
        };

        return CallWithConnectionIssueHandling(callInformation,
            () => CallServiceWithResult(client => client.GetMembership(operationId)));
    }

    /// <summary>
    /// OnExit is logged only when CallWithRestartHostRetry returns normally; if it throws, the
    /// exception propagates with no exit record.
    /// </summary>
    private TResult CallWithTrace<TResult>(DecoratorAddin.Decorators.CallInformation callInformation, Func<TResult> call)
    {
        var result = default(TResult);
        Exception lastException = null;

        CallWithRestartHostRetry(callInformation, call, ref result, ref lastException);

        ITraceLogCallDecorator.Value.OnExit(callInformation, (object)result);

        return result;
    }

    private TResult CallWithConnectionIssueHandling<TResult>(DecoratorAddin.Decorators.CallInformation callInformation, Func<TResult> call)
    {
        var result = default(TResult);
        Exception lastException = null;

        try
        {
            // This retry context belongs to the outer unauthenticated loop and is separate from
            // the one created for restart-host retries.
            var retryContext = new DecoratorAddin.Decorators.RetryContext();
            bool shouldRetry;

            do
            {
                try
                {
                    // Cleared on each attempt so an exception from an earlier attempt is not
                    // reported to ShouldRetry after a later attempt succeeds.
                    lastException = null;
                    CallWithRestartHostRetry(callInformation, call, ref result, ref lastException);
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    retryContext.Exception = lastException;
                    retryContext.ExecutionResult = result;

                    shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        // In a do-while, continue jumps to the condition; shouldRetry is true
                        // here, so the loop runs another attempt.
                        continue;
                    }
                    // The rethrow keeps the stack trace and lands in the outer catch, where the
                    // connection-issue decorator decides the outcome.
                    throw;
                }

                // lastException can be non-null even after a normal return, because an exception
                // the trace decorator handled is passed back through the ref parameter.
                retryContext.Exception = lastException;
                retryContext.ExecutionResult = result;
                shouldRetry = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (shouldRetry);
        }
        catch (Exception ex)
        {
            lastException = ex;

            // If this returns true, the exception is swallowed and the method continues to the
            // exit logging with result as it stands.
            var handled = IOperationConnectionIssueDecorator.Value.OnException(callInformation, lastException);

            if (!handled)
            {
                throw;
            }
        }

        // The connection-issue exit runs before the trace exit, and each runs once per public
        // call, while OnEntry is logged once per attempt.
        IOperationConnectionIssueDecorator.Value.OnExit(callInformation, (object)result);

        ITraceLogCallDecorator.Value.OnExit(callInformation, (object)result);

        return result;
    }

    /// <summary>
    /// result and lastException are ref parameters, so the caller sees the last value the call
    /// assigned even when an exception escapes this method.
    /// </summary>
    private void CallWithRestartHostRetry<TResult>(DecoratorAddin.Decorators.CallInformation callInformation,
        Func<TResult> call,
        ref TResult result,
        ref Exception lastException)
    {
        var retryContext = new DecoratorAddin.Decorators.RetryContext();
        bool shouldRetry;

        do
        {
            try
            {
                // Reset before each attempt so the retry decision at the loop's end reflects only
                // this attempt.
                lastException = null;
                try
                {
                    ITraceLogCallDecorator.Value.OnEntry(callInformation);

                    result = call();
                }
                catch (Exception ex)
                {
                    lastException = ex;

                    // A handled exception is not rethrown, but it stays in lastException and is
                    // still passed to the restart-host decorator below.
                    var handled = ITraceLogCallDecorator.Value.OnException(callInformation, lastException);

                    if (!handled)
                    {
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions the trace decorator declined to handle reach this catch.
                lastException = ex;
                retryContext.Exception = lastException;
                retryContext.ExecutionResult = result;

                // If the decorator asks for a retry, the call is repeated with entry logging;
                // otherwise the exception is rethrown to the caller.
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                if (shouldRetry)
                {
                    continue;
                }
                throw;
            }

            // After an attempt with no rethrown exception, the restart-host decorator can still
            // ask for another attempt based on the result or on a handled exception.
            retryContext.Exception = lastException;
            retryContext.ExecutionResult = result;
            shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
        } while (shouldRetry);
    }
}

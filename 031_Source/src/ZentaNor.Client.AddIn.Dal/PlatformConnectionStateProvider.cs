/*
 * Reports two connection states: whether integration is disabled, which is asked of the echoing
 * service through the base class's CallServiceWithResult, and whether the client is authenticated,
 * which means the injected adapter returns a non-null user name. Both methods run the same retry
 * loop. On each attempt the trace decorator gets OnEntry, and it gets OnException if the attempt
 * fails. After every attempt the restart-host decorator's ShouldRetry decides whether to run it
 * again. OnExit fires once with the final result. Both decorators are resolved lazily and shared
 * by all instances.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.AddIn.Dal
{
    public class PlatformConnectionStateProvider : EchoingServiceAdapterBase, IPlatformConnectionStateProvider
    {
        /// <summary>
        /// Only IsClientAuthenticated uses this adapter; the integration query goes through the
        /// base class service call instead.
        /// </summary>
        private readonly IAuthenticationAdapter authenticationAdapter;

        /// <summary>
        /// Resolved from DefaultFactory on the first Value access; Lazy's default thread-safe mode
        /// runs the factory once, and every instance then shares that decorator.
        /// </summary>
        private static Lazy<IRestartHostDecorator> IRestartHostDecorator =
            new Lazy<IRestartHostDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<IRestartHostDecorator>);

        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        public PlatformConnectionStateProvider(IAuthenticationAdapter authenticationAdapter,
            IEnvironmentHelper environmentHelper) : base(environmentHelper)
        {
            this.authenticationAdapter = authenticationAdapter;
        }

        public bool IsIntegrationDisabled(bool bypassOfflineMode = false)
        {
            // Starts as false and is overwritten only by a completed call, so a failed attempt
            // reports the previous attempt's result, or false on the first attempt, in
            // retryContext.
            bool retVal = default;
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { bypassOfflineMode }
            };

            Exception lastException;

            var retryContext = new RetryContext();

            bool shouldRetry;

            do
            {
                try
                {
                    // Cleared on each pass so that a retry that succeeds does not hand the earlier
                    // attempt's exception to ShouldRetry.
                    lastException = null;

                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        var innerBypassOfflineMode = bypassOfflineMode;
                        retVal = CallServiceWithResult(service => service.IsIntegrationDisabled(innerBypassOfflineMode));
                    }
                    catch (Exception exception)
                    {
                        lastException = exception;
                        // If OnException reports the exception handled, it stays in lastException
                        // and execution falls through to the ShouldRetry call below; otherwise it
                        // is rethrown to the outer catch.
                        var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, lastException);
                        if (!exceptionIsHandled)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    lastException = exception;
                    retryContext.Exception = lastException;
                    retryContext.ExecutionResult = retVal;
                    // In a do-while, continue jumps to the loop condition, which shouldRetry has
                    // just set to true, so the next attempt starts again with OnEntry; a false
                    // answer rethrows the original exception, and OnExit is never called.
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = lastException;
                retryContext.ExecutionResult = retVal;
                // ShouldRetry is asked even after a success, so the decorator can rerun a call
                // based on its result and not only on an exception.
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);

            } while (shouldRetry);

            // Runs once, after the final attempt, with only the last attempt's result.
            ITraceLogCallDecorator.Value.OnExit(callInfo, retVal);
            return retVal;
        }

        public bool IsClientAuthenticated()
        {
            bool retVal = default;
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };

            Exception lastException;

            var retryContext = new RetryContext();

            bool shouldRetry;

            do
            {
                try
                {
                    lastException = null;

                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInfo);

                        // Any non-null user name counts as authenticated; a null name yields false
                        // without raising an exception.
                        retVal = authenticationAdapter.GetAuthenticatedUserName() != null;
                    }
                    catch (Exception exception)
                    {
                        lastException = exception;
                        var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, lastException);
                        if (!exceptionIsHandled)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception exception)
                {
                    lastException = exception;
                    retryContext.Exception = lastException;
                    retryContext.ExecutionResult = retVal;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = lastException;
                retryContext.ExecutionResult = retVal;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInfo, retryContext);

            } while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInfo, retVal);
            return retVal;
        }
    }
}

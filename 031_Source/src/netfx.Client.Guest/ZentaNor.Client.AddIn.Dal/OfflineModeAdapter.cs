/*
 * Reads and switches offline mode through the echoing service, and runs each call inside a retry
 * loop driven by IRestartHostDecorator. In each attempt an inner try calls the trace decorator's
 * OnEntry and the service, and an outer catch receives any exception the trace decorator leaves
 * unhandled. After every attempt, whether it failed or succeeded, ShouldRetry is given a
 * RetryContext with the latest exception and result and decides whether the loop repeats. OnExit
 * runs once after the loop ends normally, while OnEntry runs once per attempt.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using System;

namespace ZentaNor.Client.AddIn.Dal
{
    public class OfflineModeAdapter : EchoingServiceAdapterBase, IOfflineModeAdapter, IOfflineModeManager
    {
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);
        /// <summary>
        /// Its ShouldRetry decides whether IsOfflineMode and SwitchOfflineMode repeat their service
        /// call.
        /// </summary>
        private static Lazy<IRestartHostDecorator> IRestartHostDecorator = new Lazy<IRestartHostDecorator>(DefaultFactory.GetDecorator<IRestartHostDecorator>);

        public OfflineModeAdapter(IEnvironmentHelper environmentHelper) : base(environmentHelper)
        {
        }

        public bool IsOfflineMode()
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            bool retObject = default(bool);
            // Null after a successful attempt; otherwise it holds the exception the attempt threw,
            // even when the trace decorator handled it.
            Exception lastException;
            // One context is reused across attempts and rewritten before each ShouldRetry call, so
            // it always describes the latest attempt.
            var retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // On failure retObject keeps the previous attempt's value, which is false
                        // on the first attempt.
                        retObject = CallServiceWithResult<bool>(service => service.IsOfflineMode());
                    }
                    catch (Exception callTargetMethodException)
                    {
                        lastException = callTargetMethodException;
                        var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                        // A handled exception is not rethrown; it stays in lastException and is
                        // passed to ShouldRetry after the outer try.
                        if (!handled)
                            throw;
                    }
                }
                catch (Exception actionException)
                {
                    lastException = actionException;
                    retryContext.Exception = lastException;
                    retryContext.ExecutionResult = retObject;
                    // Continue jumps to the loop condition, which reads the retry value just set;
                    // when it is false the exception is rethrown and OnExit is skipped.
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry)
                        continue;
                    throw;
                }

                retryContext.Exception = lastException;
                retryContext.ExecutionResult = retObject;
                // Also asked after a successful attempt, when lastException is null, so the
                // decorator can repeat even a call that worked.
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, retObject);
            return retObject;
        }

        public void SwitchOfflineMode(bool isOffline)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { isOffline }
            };
            Exception lastException;
            var retryContext = new RetryContext();
            bool retry;
            do
            {
                try
                {
                    lastException = null;
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // Same pattern as IsOfflineMode, except that ExecutionResult is always
                        // null because the call returns nothing.
                        CallService(service => service.SwitchOfflineMode(isOffline));
                    }
                    catch (Exception callTargetMethodException)
                    {
                        lastException = callTargetMethodException;
                        var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                        if (!handled)
                            throw;
                    }
                }
                catch (Exception actionException)
                {
                    lastException = actionException;
                    retryContext.Exception = lastException;
                    retryContext.ExecutionResult = null;
                    retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (retry)
                        continue;
                    throw;
                }

                retryContext.Exception = lastException;
                retryContext.ExecutionResult = null;
                // A handled exception ends the method normally if ShouldRetry returns false, so
                // the caller does not see it.
                retry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            } while (retry);
            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
    }
}

/*
 * Runs two echoing service calls, one reading and one writing a cabinet's open state for a storage
 * item, inside a trace-and-retry loop. Each attempt traces entry, runs the call through the base
 * class helpers, and lets the trace decorator handle a failure. The restart-host decorator then
 * reads a RetryContext and decides whether to run the whole attempt again. Exit is traced once,
 * and only when the loop ends without an exception leaving the method.
 */
namespace ZentaNor.Client.AddIn.Dal
{
    using System;
    using System.Reflection;

    using DecoratorAddin.Decorators;

    using ZentaNor.Client.AddIn.Dal.EchoingService;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Decorators.Contract;

    public class CabinetTreeStateAdapter : EchoingServiceAdapterBase, ICabinetTreeStateAdapter
    {
        /// <summary>
        /// This decorator is resolved from the default decorator factory the first time Value is
        /// read; it is not injected. Because the field is static, every adapter object shares one
        /// instance, and Lazy's default mode lets only one thread run the factory.
        /// </summary>
        private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        private static readonly Lazy<IRestartHostDecorator> IRestartHostDecorator =
            new Lazy<IRestartHostDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<IRestartHostDecorator>);

        public CabinetTreeStateAdapter(IEnvironmentHelper environmentHelper)
            : base(environmentHelper)
        {
        }

        /// <summary>
        /// Traced example: the first attempt throws and OnException returns false, so the outer
        /// catch gets the exception. If ShouldRetry returns true, continue re-tests the while
        /// condition, which is already true, and a second attempt starts with a fresh OnEntry. If
        /// that attempt succeeds, ShouldRetry is still asked, with a null exception. Only when it
        /// returns false is OnExit traced and the value returned.
        /// </summary>
        public bool GetOpenState(string cabinetId, StorageItemType itemType)
        {
            // This stays false if the first attempt fails and the trace decorator handles the
            // failure, so the caller gets false instead of an exception.
            bool executionResult = default(bool);
            CallInformation callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { cabinetId, itemType } };
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                System.Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        executionResult = CallServiceWithResult(service => service.GetCabinetOpenState(cabinetId, itemType));
                    }
                    catch (System.Exception e)
                    {
                        exception = e;

                        bool handled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!handled)
                        {
                            // The rethrow keeps the original stack and passes the failure to the
                            // outer catch, where the retry decision is made. If ShouldRetry
                            // refuses there, the exception leaves the method and OnExit is never
                            // traced. A handled failure skips the outer catch and falls through
                            // with exception still set.
                            throw;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = executionResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                // This is reached after a success, with exception null, or after a handled
                // failure, so the retry decorator sees every outcome and not only thrown ones.
                retryContext.Exception = exception;
                retryContext.ExecutionResult = executionResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, executionResult);
            return executionResult;
        }

        /// <summary>
        /// This uses the same loop as GetOpenState but has no result, so the retry context always
        /// gets a null ExecutionResult and OnExit is traced with a null value.
        /// </summary>
        public void UpdateCabinetState(string cabinetId, bool state)
        {
            CallInformation callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { cabinetId, state } };
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                System.Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        CallService(service => service.UpdateCabinetOpenState(cabinetId, state));
                    }
                    catch (System.Exception e)
                    {
                        exception = e;

                        bool handled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!handled)
                        {
                            throw;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = null;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = null;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, (object)null);
        }
    }
}

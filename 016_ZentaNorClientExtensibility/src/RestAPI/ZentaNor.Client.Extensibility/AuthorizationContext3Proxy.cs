/*
 * Adds a replaceable set of supported features to AuthorizationContext2Proxy and uses it to adjust
 * extensibility results. The constructor starts with a new SupportedFeaturesInfo,
 * InitializeSupportedFeatures swaps in the caller's set, and the GetSupportedExtensibilityResult
 * override maps each result through GetSupportedResult against whichever set is current. Each
 * method repeats the same trace-log wrapper: entry, then exception handling that may swallow, then
 * exit.
 */
namespace ZentaNor.Client.Extensibility
{
    using System;
    using System.Reflection;
    using ZentaNor.Client.COM;
    using ZentaNor.Client.COM.Interfaces;
    using ZentaNor.Client.COM.Models;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Client.Extensibility.Helpers;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;
    using ZentaNor.Rest.Infrastructure.Interfaces;

    public class AuthorizationContext3Proxy : AuthorizationContext2Proxy, IAuthorizationContext3Proxy
    {
        /// <summary>
        /// Separate from the private field of the same name in the base class, which this type
        /// cannot reach; this Lazy makes its own factory call on first use here.
        /// </summary>
        private static Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator =
            new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);

        private ISupportedFeaturesInfo supportedFeaturesInfo;

        public AuthorizationContext3Proxy(IExtensibilityDialogFactory dialogFactory, IEchoingServiceAdapter echoingServiceAdapter, IExceptionLogger exceptionLogger, IRequestLoginProvider loginProvider, IAuthenticationAdapter authenticationAdapter, IEventStream globalEvents, IExtensibilityEventStream extensibilityEvents, ITaskFactoryHelper taskFactoryHelper, AsyncEventHelper asyncEventHelper, IHostSettingsProvider hostSettingsProvider, IOfflineModeManager offlineModeManager, IMessageProvider messageProvider, IInternetConnectionAdapter internetConnectionAdapter, IOAuthLocker oAuthLocker, IUserAdapter userAdapter)
            : base(dialogFactory, echoingServiceAdapter, exceptionLogger, loginProvider, authenticationAdapter, globalEvents, extensibilityEvents, taskFactoryHelper, asyncEventHelper, hostSettingsProvider, offlineModeManager, messageProvider, internetConnectionAdapter, oAuthLocker, userAdapter)
        {
            // Default set used until InitializeSupportedFeatures is called, so
            // GetSupportedFeatures returns an object from construction on.
            supportedFeaturesInfo = new SupportedFeaturesInfo();
        }

        public void InitializeSupportedFeatures(ISupportedFeaturesInfo supportedFeaturesInfo)
        {
            var callInformation = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { supportedFeaturesInfo }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // Stored as given with no null check; a null here makes GetSupportedFeatures
                // return null, and that null is passed on to GetSupportedResult.
                this.supportedFeaturesInfo = supportedFeaturesInfo;
            }
            catch (Exception ex)
            {
                var swallowException = IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (swallowException)
                {
                    // Just return null in this case
                }
                else
                {
                    throw;
                }
            }

            // The method returns nothing, so the exit is logged with null as its result, also
            // after a swallowed exception.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public ISupportedFeaturesInfo GetSupportedFeatures()
        {
            ISupportedFeaturesInfo returnValue = default(ISupportedFeaturesInfo);
            var callInformation = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // Returns the stored reference itself, so callers get the same object
                // InitializeSupportedFeatures received.
                returnValue = supportedFeaturesInfo;
            }
            catch (Exception ex)
            {
                var swallowException = IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (swallowException)
                {
                    // Just return null in this case
                }
                else
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, returnValue);

            return returnValue;
        }

        /// <summary>
        /// Replaces the base class's mapping of results wherever the base calls this method; the
        /// base version is not consulted.
        /// </summary>
        protected override ExtensibilityResult GetSupportedExtensibilityResult(ExtensibilityResult extensibilityResult)
        {
            ExtensibilityResult returnValue = default(ExtensibilityResult);
            var callInformation = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { extensibilityResult }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // Goes through GetSupportedFeatures rather than the field, so the trace log
                // records a nested entry and exit for that call inside this one.
                returnValue = extensibilityResult.GetSupportedResult(GetSupportedFeatures());
            }
            catch (Exception ex)
            {
                // If the exception is swallowed, the method returns the default
                // ExtensibilityResult value rather than the input result.
                var swallowException = IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (swallowException)
                {
                    // Just return null in this case
                }
                else
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, returnValue);

            return returnValue;
        }
    }
}

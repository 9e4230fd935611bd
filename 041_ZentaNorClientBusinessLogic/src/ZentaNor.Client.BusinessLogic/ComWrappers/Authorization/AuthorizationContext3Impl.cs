/*
 * Adds supported-feature exchange through a third proxy, on top of the two-proxy authorization
 * wrapper. Both methods are traced in the same order: build a CallInformation, call OnEntry, call
 * the third proxy, pass any exception to OnException (which may rethrow or swallow it), then call
 * OnExit. Neither method uses the first or second proxy.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.BusinessLogic
{
    public class AuthorizationContext3Impl : AuthorizationContext2Impl, IAuthorizationContext3Impl
    {
        private readonly IAuthorizationContext3Proxy authorizationContext3Proxy;

        public AuthorizationContext3Impl(IAuthorizationContextProxy authorizationContextProxy, IAuthorizationContext2Proxy authorizationContext2Proxy, IAuthorizationContext3Proxy authorizationContext3Proxy)
            : base(authorizationContextProxy, authorizationContext2Proxy)
        {
            this.authorizationContext3Proxy = authorizationContext3Proxy;
        }

        /// <summary>
        /// Finalizers run from most derived to base, so the proxies are disposed in this order:
        /// third, then second, then first.
        /// </summary>
        ~AuthorizationContext3Impl()
        {
            authorizationContext3Proxy.Dispose();
        }

        public void InitializeSupportedFeatures(ISupportedFeaturesInfo supportedFeaturesInfo)
        {
            // MethodArguments records the supportedFeaturesInfo instance exactly as it was passed,
            // before the proxy sees it.
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { supportedFeaturesInfo }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                authorizationContext3Proxy.InitializeSupportedFeatures(supportedFeaturesInfo);
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            // Void method, so OnExit gets null. OnExit is reached only when no exception escapes
            // the try.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public ISupportedFeaturesInfo GetSupportedFeatures()
        {
            // Starts as null. If OnException swallows a failure from the proxy, the method returns
            // this null and OnExit sees it too.
            ISupportedFeaturesInfo result = null;

            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                result = authorizationContext3Proxy.GetSupportedFeatures();
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Each class in this chain has its own private decorator field, and this one is created on
        /// first use here.
        /// </summary>
        static System.Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new System.Lazy<IExtensibilityTraceLogCallDecorator>(DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    }
}

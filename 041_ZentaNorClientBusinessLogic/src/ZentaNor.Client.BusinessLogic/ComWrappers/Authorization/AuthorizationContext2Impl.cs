/*
 * Adds a blocking login and a user id on top of the traced authorization wrapper, using a second
 * proxy held next to the first one that the base class keeps. LoginSynchronously follows the base
 * class pattern: it records a CallInformation, reports entry to a lazily created trace decorator,
 * calls the proxy, lets the decorator decide whether an exception is rethrown, and reports exit
 * with the result.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.BusinessLogic
{
    public class AuthorizationContext2Impl : AuthorizationContextImpl, IAuthorizationContext2Impl
    {
        private readonly IAuthorizationContext2Proxy authorizationContext2Proxy;

        public AuthorizationContext2Impl(IAuthorizationContextProxy authorizationContextProxy, IAuthorizationContext2Proxy authorizationContext2Proxy)
            : base(authorizationContextProxy)
        {
            this.authorizationContext2Proxy = authorizationContext2Proxy;
        }

        /// <summary>
        /// Runs when the object is finalized, and the base finalizer runs after this body, so the
        /// second proxy is disposed before the first.
        /// </summary>
        ~AuthorizationContext2Impl()
        {
            authorizationContext2Proxy.Dispose();
        }

        /// <summary>
        /// Read straight from the second proxy on each access, with no tracing.
        /// </summary>
        public string RenviDexUserId => authorizationContext2Proxy.RenviDexUserId;

        public ILoginResult LoginSynchronously(string title, string clientId, string clientSecret, object parentWindowHandle = null)
        {
            ILoginResult result = default(ILoginResult);

            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { title, clientId, clientSecret, parentWindowHandle }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // MethodArguments keeps the raw handle for tracing, but only the value from
                // CheckParentWindowHandle reaches the proxy.
                var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                result = authorizationContext2Proxy.LoginSynchronously(title, clientId, clientSecret, parentHandle);
            }
            catch (Exception ex)
            {
                // If OnException returns true, the exception is dropped, result stays null, and
                // OnExit below still runs with that null.
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Private to this class and separate from the base class field of the same name; it
        /// resolves its own decorator on first use.
        /// </summary>
        static System.Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new System.Lazy<IExtensibilityTraceLogCallDecorator>(DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    }
}

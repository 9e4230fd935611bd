/*
 * Wraps an authorization context proxy and passes every member through to it. The two events
 * subscribe and unsubscribe handlers directly on the proxy, and the three properties read the
 * proxy's current state. Login returns nothing, and CheckResult exposes the proxy's result
 * afterwards.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class AuthorizationContextImpl : IAuthorizationContextImpl
    {
        private IAuthorizationContextProxy authorizationContextProxy;

        public AuthorizationContextImpl(IAuthorizationContextProxy authorizationContextProxy)
        {
            this.authorizationContextProxy = authorizationContextProxy;
        }

        /// <summary>
        /// Disposes the wrapped proxy when the garbage collector finalizes this object. Finalizers
        /// in derived classes run first and dispose their own proxies before this one.
        /// </summary>
        ~AuthorizationContextImpl()
        {
            authorizationContextProxy.Dispose();
        }

        public event LoginResultEventHandler LoginResultEvent
        {
            add => authorizationContextProxy.LoginResultEvent += value;
            remove => authorizationContextProxy.LoginResultEvent -= value;
        }

        public event LogoutEventHandler LogoutEvent
        {
            add => authorizationContextProxy.LogoutEvent += value;
            remove => authorizationContextProxy.LogoutEvent -= value;
        }

        public string CurrentHostName => authorizationContextProxy.CurrentHostName;
        public string RenviDexUser => authorizationContextProxy.RenviDexUser;
        public bool IsAuthenticated => authorizationContextProxy.IsAuthenticated;

        public void Login(string title, string clientId, string clientSecret,
            object? parentWindowHandle = null, bool raiseEvent = true)
        {
            // The window handle is checked through ComDataHelper before it reaches the proxy, so
            // the proxy gets the checked value rather than the raw argument.
            var handle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            authorizationContextProxy.Login(title, clientId, clientSecret, handle, raiseEvent);
        }

        public ILoginResult CheckResult()
        {
            return authorizationContextProxy.CheckResult();
        }

        /// <summary>
        /// Returns the wrapped proxy itself so callers can use it outside this wrapper. It is the
        /// same instance this object disposes when it is finalized.
        /// </summary>
        public IAuthorizationContextProxy GetAuthorizationContextProxy()
        {
            return authorizationContextProxy;
        }
    }
}

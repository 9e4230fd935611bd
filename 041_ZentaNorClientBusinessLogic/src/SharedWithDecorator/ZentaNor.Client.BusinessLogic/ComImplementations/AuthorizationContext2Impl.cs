/*
 * Adds a second proxy to AuthorizationContextImpl for the user id and for a synchronous login.
 * That login returns its ILoginResult directly instead of leaving it for CheckResult. Its
 * finalizer disposes the second proxy, and the base finalizer then disposes the first.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class AuthorizationContext2Impl : AuthorizationContextImpl, IAuthorizationContext2Impl
    {
        private readonly IAuthorizationContext2Proxy authorizationContext2Proxy;

        public AuthorizationContext2Impl(IAuthorizationContextProxy authorizationContextProxy,
            IAuthorizationContext2Proxy authorizationContext2Proxy)
            : base(authorizationContextProxy)
        {
            this.authorizationContext2Proxy = authorizationContext2Proxy;
        }

        ~AuthorizationContext2Impl()
        {
            authorizationContext2Proxy.Dispose();
        }

        public string RenviDexUserId => authorizationContext2Proxy.RenviDexUserId;
        

        public ILoginResult LoginSynchronously(string title, string clientId, string clientSecret,
            object? parentWindowHandle = null)
        {
            // As in Login, the handle is checked through ComDataHelper, and only the checked value
            // reaches the proxy.
            var handle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            var result = authorizationContext2Proxy.LoginSynchronously(title, clientId, clientSecret, handle);

            return result;
        }
    }
}

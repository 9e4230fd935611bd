/*
 * Adds a third proxy on top of AuthorizationContext2Impl for storing and reading supported feature
 * information, and both feature methods go straight to that proxy. The constructor passes the
 * first two proxies down. On finalization the third, second and first proxies are disposed in that
 * order, because each level's finalizer runs from the most derived class to the base.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class AuthorizationContext3Impl : AuthorizationContext2Impl, IAuthorizationContext3Impl
    {
        private readonly IAuthorizationContext3Proxy authorizationContext3Proxy;

        public AuthorizationContext3Impl(IAuthorizationContextProxy authorizationContextProxy,
            IAuthorizationContext2Proxy authorizationContext2Proxy,
            IAuthorizationContext3Proxy authorizationContext3Proxy)
            : base(authorizationContextProxy, authorizationContext2Proxy)
        {
            this.authorizationContext3Proxy = authorizationContext3Proxy;
        }

        ~AuthorizationContext3Impl()
        {
            authorizationContext3Proxy.Dispose();
        }

        public void InitializeSupportedFeatures(ISupportedFeaturesInfo supportedFeaturesInfo)
        {
            authorizationContext3Proxy.InitializeSupportedFeatures(supportedFeaturesInfo);
        }

        public ISupportedFeaturesInfo GetSupportedFeatures()
        {
            return authorizationContext3Proxy.GetSupportedFeatures();
        }
    }
}

/*
 * Third version of the sign-in context, adding the exchange of supported-feature information on
 * top of the two earlier versions. Each version's members are served by its own implementation
 * object, and all three are passed in together through the constructor.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("F4A08114-FBC6-48D2-984D-5038F7D51651")]
    [ProgId("ZentaNor.AuthorizationContext3")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IAuthorizationContextEvents))]
    public class AuthorizationContext3 : AuthorizationContext2, IAuthorizationContext3
    {
        [ComVisible(false)]
        public IAuthorizationContext3Impl AuthorizationContext3Impl { get; set; }

        public AuthorizationContext3(IAuthorizationContextImpl authorizationContextImpl, IAuthorizationContext2Impl authorizationContext2Impl, IAuthorizationContext3Impl authorizationContext3Impl)
            : base(authorizationContextImpl, authorizationContext2Impl)
        {
            AuthorizationContext3Impl = authorizationContext3Impl;
        }

        /// <summary>
        /// Passes the client's feature information to the third implementation;
        /// GetSupportedFeatures returns whatever that implementation reports.
        /// </summary>
        public void InitializeSupportedFeatures(ISupportedFeaturesInfo supportedFeaturesInfo)
        {
            AuthorizationContext3Impl.InitializeSupportedFeatures(supportedFeaturesInfo);
        }

        public ISupportedFeaturesInfo GetSupportedFeatures()
        {
            return AuthorizationContext3Impl.GetSupportedFeatures();
        }
    }
}

/*
 * Second version of the sign-in context: it inherits every first-version member and adds the user
 * id and a blocking login, both handled by a second implementation object. It declares the same
 * event source interface as the first version, so COM clients get the same events.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("56ADC749-0FCA-42B9-95B0-ECA8EC2D345C")]
    [ProgId("ZentaNor.AuthorizationContext2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IAuthorizationContextEvents))]
    public class AuthorizationContext2 : AuthorizationContext, IAuthorizationContext2
    {
        [ComVisible(false)]
        public IAuthorizationContext2Impl AuthorizationContext2Impl { get; set; }

        /// <summary>
        /// Both implementation objects are required; the first one goes to the base class.
        /// </summary>
        public AuthorizationContext2(IAuthorizationContextImpl authorizationContextImpl, IAuthorizationContext2Impl authorizationContext2Impl)
            : base(authorizationContextImpl)
        {
            AuthorizationContext2Impl = authorizationContext2Impl;
        }

        public string RenviDexUserId => AuthorizationContext2Impl.RenviDexUserId;

        public ILoginResult LoginSynchronously(string title, string clientId, string clientSecret, object parentWindowHandle = null)
        {
            return AuthorizationContext2Impl.LoginSynchronously(title, clientId, clientSecret, parentWindowHandle);
        }
    }
}

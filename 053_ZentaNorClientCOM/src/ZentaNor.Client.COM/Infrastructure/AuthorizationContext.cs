/*
 * Exposes the sign-in context to COM clients as a thin wrapper: every member forwards to the
 * injected implementation object, which answers the queries and raises the events, and the wrapper
 * keeps nothing of its own. Later versions derive from this class and add their own implementation
 * objects, so one COM object also answers all the older interfaces.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    /// <summary>
    /// Deriving from StandardOleMarshalObject makes calls from other apartments go through standard
    /// OLE marshaling to this object's own thread. With no class interface, COM clients see only
    /// IAuthorizationContext and the event source.
    /// </summary>
    [Guid("1642D0B3-D97B-4593-B067-E7680E35BD06")]
    [ProgId("ZentaNor.AuthorizationContext")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IAuthorizationContextEvents))]
    public class AuthorizationContext : StandardOleMarshalObject, IAuthorizationContext
    {
        [ComVisible(false)]
        public IAuthorizationContextImpl AuthorizationContextImpl { get; set; }

        public AuthorizationContext(IAuthorizationContextImpl authorizationContextImpl)
        {
            AuthorizationContextImpl = authorizationContextImpl;
        }

        public event LoginResultEventHandler LoginResultEvent
        {
            add => AuthorizationContextImpl.LoginResultEvent += value;
            remove => AuthorizationContextImpl.LoginResultEvent -= value;
        }

        public event LogoutEventHandler LogoutEvent
        {
            add => AuthorizationContextImpl.LogoutEvent += value;
            remove => AuthorizationContextImpl.LogoutEvent -= value;
        }

        public string CurrentHostName => AuthorizationContextImpl.CurrentHostName;

        public string RenviDexUser => AuthorizationContextImpl.RenviDexUser;

        public bool IsAuthenticated => AuthorizationContextImpl.IsAuthenticated;

        public void Login(string title, string clientId, string clientSecret, object parentWindowHandle = null, bool raiseEvent = true)
        {
            AuthorizationContextImpl.Login(title, clientId, clientSecret, parentWindowHandle, raiseEvent);
        }

        public ILoginResult CheckResult()
        {
            return AuthorizationContextImpl.CheckResult();
        }

        /// <summary>
        /// Hidden from COM; AuthorizationContextData calls it from .NET code to reach the proxy.
        /// </summary>
        [ComVisible(false)]
        public IAuthorizationContextProxy GetAuthorizationContextProxy()
        {
            return AuthorizationContextImpl.GetAuthorizationContextProxy();
        }
    }
}

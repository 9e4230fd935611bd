/*
 * Lets a COM client hand sign-in data to an existing context. The call reaches the context's proxy
 * through a member that is hidden from COM.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("2216D67A-B89F-47A1-B61E-59163323C745")]
    [ProgId("ZentaNor.AuthorizationContextData")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class AuthorizationContextData : StandardOleMarshalObject, IAuthorizationContextData
    {
        /// <summary>
        /// A null context throws before anything is set; the arguments go on in the order they were
        /// received.
        /// </summary>
        public void SetAuthorizationData(string title, string clientSecret, string clientId, IAuthorizationContext authorizationContext)
        {
            authorizationContext.GetAuthorizationContextProxy().SetAuthorizationData(title, clientSecret, clientId);
        }
    }
}

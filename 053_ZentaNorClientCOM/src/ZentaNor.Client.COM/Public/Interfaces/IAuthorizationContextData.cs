/*
 * COM-visible dispatch interface for handing over login data with an authorization context.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

[ComVisible(true)]
[Guid("BD98F666-1AA9-4F1A-B0DB-5A5BCDFA1DEA")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAuthorizationContextData
{
    /// <summary>
    /// Secret precedes id here, unlike Login.
    /// </summary>
    [DispId(1)]
    void SetAuthorizationData(string title, string clientSecret, string clientId, IAuthorizationContext authorizationContext);
}

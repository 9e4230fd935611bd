using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the authorization context events.
/// </summary>
[ComVisible(true)]
[Guid("70AF67DB-DB6C-481C-BEE2-724847F73C95")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAuthorizationContextEvents
{
    /// <summary>
    /// Defines the login result event (authorization result event).
    /// </summary>
    [DispId(1)]
    void LoginResultEvent(object sender, ILoginEventArg arg);

    /// <summary>
    /// Defines the logout event.
    /// </summary>
    [DispId(2)]
    void LogoutEvent(object sender, ILogoutEventArg arg);
}

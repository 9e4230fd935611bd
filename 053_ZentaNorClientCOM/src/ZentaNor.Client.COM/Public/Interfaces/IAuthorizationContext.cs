using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Provides a protection layer for the <see cref="IAuthorizationContextProxy"/> that is used to handle
/// authentication/authorization process and operations against ZentaNor server.
/// </summary>
[ComVisible(true)]
[Guid("52AD3D07-4379-4F32-958C-E7D153A502ED")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAuthorizationContext
{
    /// <summary>
    /// Gets the host name to which the user is currently connected.
    /// </summary>
    [DispId(1)]
    string CurrentHostName { get; }

    /// <summary>
    /// Gets the associated ZentaNor login.
    /// </summary>
    [DispId(2)]
    string RenviDexUser { get; }

    /// <summary>
    /// Gets the information whether the user is authenticated/authorized in ZentaNor or not.
    /// </summary>
    [DispId(3)]
    bool IsAuthenticated { get; }

    /// <summary>
    /// Performs an authentication/authorization process against ZentaNor server (asynchronous).
    /// </summary>
    /// <param name="title">
    /// Log in dialog title. This can be any string and can be used to attract the attention of the user
    /// for specific actions when he/she has to initiate the login themself.
    /// </param>
    /// <param name="clientId">Valid ZentaNor client id.</param>
    /// <param name="clientSecret">Valid ZentaNor client secret id associated with the <paramref name="clientId"/>.</param>
    /// <param name="parentWindowHandle">The parent window handle. Could be null.</param>
    /// <param name="raiseEvent">Flag if login should trigger authorization event.</param>
    [DispId(4)]
    void Login(string title, string clientId, string clientSecret, object parentWindowHandle = null, bool raiseEvent = true);

    /// <summary>
    /// Returns the result of the last performed authentication/authorization process.
    /// </summary>
    [DispId(5)]
    ILoginResult CheckResult();

    
    /// <summary>
    /// Gets the inner <see cref="IAuthorizationContextProxy"/> object.
    /// </summary>
    [ComVisible(false)]
    IAuthorizationContextProxy GetAuthorizationContextProxy();
}

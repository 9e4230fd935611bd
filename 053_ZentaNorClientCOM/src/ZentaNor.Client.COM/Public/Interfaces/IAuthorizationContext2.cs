using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Helpers;
using Log = ZentaNor.Client.COM.Helpers.JournalParameter;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// <inheritdoc cref="IAuthorizationContext"/>
/// <para>Provides ZentaNor user Id property.</para>
/// </summary>
[ComVisible(true)]
[Guid("648FE1A7-56B5-4DF5-A904-A81631935E06")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAuthorizationContext2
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
    /// <param name="title"><see cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientId"><see cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientSecret"><see cref="IAuthorizationContext.Login"/></param>
    /// <param name="parentWindowHandle"><see cref="IAuthorizationContext.Login"/></param>
    /// <param name="raiseEvent"><see cref="IAuthorizationContext.Login"/></param>
    [DispId(4)]
    void Login(string title, string clientId, string clientSecret, object parentWindowHandle = null, bool raiseEvent = true);

    /// <summary>
    /// Returns the result of the last performed authentication/authorization process.
    /// </summary>
    [DispId(5)]
    ILoginResult CheckResult();

    /// <summary>
    /// Performs synchronous authentication/authorization process against ZentaNor server
    /// </summary>
    /// <param name="title"><see cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientId"><see cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientSecret"><see cref="IAuthorizationContext.Login"/></param>
    /// <param name="parentWindowHandle"><see cref="IAuthorizationContext.Login"/></param>
    [DispId(6)]
    ILoginResult LoginSynchronously(string title, string clientId, string clientSecret, object parentWindowHandle = null);

    /// <summary>
    /// The associated ZentaNor login's user id.
    /// </summary>
    [DispId(7)]
    string RenviDexUserId { get; }

    /// <summary>
    /// Gets the inner <see cref="IAuthorizationContextProxy"/> object.
    /// </summary>
    [ComVisible(false)]
    IAuthorizationContextProxy GetAuthorizationContextProxy();
}

/// <summary>
/// Protection layer for <see cref="IAuthorizationContext2"/>
/// </summary>
public interface IAuthorizationContext2Proxy : IDisposable
{
    /// <summary>
    /// The associated ZentaNor login's user id.
    /// </summary>
    string RenviDexUserId { get; }

    /// <summary>
    /// Performs synchronous authentication/authorization process against ZentaNor server
    /// </summary>
    [JournalMethod]
    ILoginResult LoginSynchronously([Log] string title, 
        [Log(HashParameterValue = true, Name = JournalParameterDisplayNames.CLIENT_ID_HASH)] string clientId, 
        string clientSecret, 
        [Log(Name = JournalParameterDisplayNames.PARENT_WINDOW)] IntPtr? parentWindowHandle = null);
}

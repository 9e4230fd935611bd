using System;
using System.Runtime.InteropServices;
using Log = ZentaNor.Client.COM.Helpers.JournalParameter;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// <inheritdoc cref="IAuthorizationContext2"/>
/// <para>Provides method to notify ZentaNor what features of the integration are supported and which are not.</para>
/// </summary>
[ComVisible(true)]
[Guid("53EA7505-016E-4F07-91BE-81098B85115F")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAuthorizationContext3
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
    /// Sets supported features info for notifying ZentaNor about the supported features by current integration.
    /// </summary>
    /// <param name="supportedFeaturesInfo">
    /// Info about all features that is supported which are defined in the <see cref="ISupportedFeaturesInfo"/> interface.
    /// </param>
    [DispId(8)]
    void InitializeSupportedFeatures(ISupportedFeaturesInfo supportedFeaturesInfo);

    /// <summary>
    /// Returns currently registered supported features, or <cref langword="null"/> if they were not set.
    /// </summary>
    [DispId(9)]
    ISupportedFeaturesInfo GetSupportedFeatures();

    /// <summary>
    /// Gets the inner <see cref="IAuthorizationContextProxy"/> object.
    /// </summary>
    [ComVisible(false)]
    IAuthorizationContextProxy GetAuthorizationContextProxy();
}

/// <summary>
/// Protection layer for <see cref="IAuthorizationContext3"/>
/// </summary>
public interface IAuthorizationContext3Proxy : IDisposable
{
    /// <summary>
    /// Sets supported features info for notifying ZentaNor about the supported features by current integration.
    /// </summary>
    void InitializeSupportedFeatures([Log] ISupportedFeaturesInfo supportedFeaturesInfo);

    /// <summary>
    /// Returns currently registered supported features, or <cref langword="null"/> if they were not set.
    /// </summary>
    ISupportedFeaturesInfo GetSupportedFeatures();
}

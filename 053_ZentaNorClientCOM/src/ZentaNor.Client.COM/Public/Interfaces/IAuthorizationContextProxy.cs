using System;
using System.Threading.Tasks;
using ZentaNor.Client.COM.Helpers;
using Log = ZentaNor.Client.COM.Helpers.JournalParameter;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Provides functionality for ZentaNor authorization through the Desktop server.
/// </summary>
/// <remarks>This interface mustn't be used by directly from any client application.</remarks>
public interface IAuthorizationContextProxy : IDisposable
{
    /// <summary>
    /// Gets the host name to which the user is currently connected.
    /// </summary>
    string CurrentHostName { get; }

    /// <summary>
    /// Gets the associated ZentaNor login.
    /// </summary>
    string RenviDexUser { get; }

    /// <summary>
    /// Gets the information whether the user is authenticated/authorized in ZentaNor or not.
    /// </summary>
    bool IsAuthenticated { get; }

    /// <summary>
    /// Gets the last used session client secret.
    /// </summary>
    string SessionClientSecret { get; }

    /// <summary>
    /// Gets the last used session client id.
    /// </summary>
    string SessionClientId { get; }

    /// <summary>
    /// Gets the extensibility instance unique identifier which the object can be bound to.
    /// </summary>
    string ExtensibilityInstanceId { get; }

    /// <summary>
    /// Gets the last saved window handler to make the parent window to the log in dialog.
    /// </summary>
    IntPtr? LastExtensibilityHwnd { get; }

    /// <summary>
    /// Saves the window handler for the subsequent calls to <see cref="LastExtensibilityHwnd"/>
    /// </summary>
    /// <param name="handler">Handler to save</param>
    void SaveExtensibilityHwnd(IntPtr? handler);

    /// <summary>
    /// Performs an authentication/authorization process against ZentaNor server (asynchronous).
    /// </summary>
    /// <param name="title"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientId"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientSecret"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    /// <param name="parentWindowHandle"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    /// <param name="raiseEvent"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    [JournalMethod]
    void Login([Log] string title, [Log(HashParameterValue = true, Name = JournalParameterDisplayNames.CLIENT_ID_HASH)] string clientId, 
        string clientSecret, 
        [Log(Name = JournalParameterDisplayNames.PARENT_WINDOW)] IntPtr? parentWindowHandle = null, 
        bool raiseEvent = true);

    /// <summary>
    /// Performs an authentication/authorization process against ZentaNor server (asynchronous).
    /// </summary>
    /// <param name="parentWindowHandle">The parent window handle. Could be null.</param>
    [JournalMethod]
    Task Login([Log(Name = JournalParameterDisplayNames.PARENT_WINDOW)] IntPtr? parentWindowHandle = null);

    /// <summary>
    /// <inheritdoc cref="IAuthorizationContext.CheckResult"/>
    /// </summary>
    ILoginResult CheckResult();

    /// <summary>
    /// <inheritdoc cref="LoginResultEventHandler"/>
    /// </summary>
    event LoginResultEventHandler LoginResultEvent;

    /// <summary>
    /// <inheritdoc cref="LogoutEventHandler"/>
    /// </summary>
    event LogoutEventHandler LogoutEvent;

    /// <summary>
    /// Sets the key/value pair to the view manager context data.
    /// </summary>
    /// <param name="key">Unique identifier for value.</param>
    /// <param name="value">The value object, which will be stored in the authorization context.</param>
    void SetValue(string key, object value);

    /// <summary>
    /// Gets the value object for unique identifier <paramref name="key"/>.
    /// </summary>
    /// <typeparam name="TType">Return type.</typeparam>
    /// <param name="key">Unique identifier for value</param>
    /// <returns><see cref="TType"/></returns>
    TType GetValue<TType>(string key);

    /// <summary>
    /// Removes value from the authentication context.
    /// </summary>
    /// <param name="key">Unique identifier for value.</param>
    bool RemoveValue(string key);

    /// <summary>
    /// Sets the input data for the view manager.
    /// </summary>
    /// <param name="title"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientSecret"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    /// <param name="clientId"><inheritdoc cref="IAuthorizationContext.Login"/></param>
    void SetAuthorizationData(string title, string clientSecret, string clientId);
}

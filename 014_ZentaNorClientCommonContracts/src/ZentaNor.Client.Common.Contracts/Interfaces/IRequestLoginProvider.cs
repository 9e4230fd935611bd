/*
 * Extends ILoginProvider with a login attempt, extensibility logins that take client credentials,
 * a parent window handle and host info, and an authentication flag.
 */
using System;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IRequestLoginProvider : ILoginProvider
    {
        bool TryLogin();

        /// <summary>
        /// raiseEvent defaults to true; the synchronous variant returns ExtensibilityLoginResult
        /// instead of bool and has no such flag.
        /// </summary>
        bool ExtensibilityLogin(string title, string clientId, string clientSecret, IntPtr? parentWindowHandle, IExtensibilityDialogFactory extensibilityDialogFactory, HostInfo hostInfo, bool raiseEvent = true);
        ExtensibilityLoginResult ExtensibilityLoginSynchronously(string title, string clientId, string clientSecret, IntPtr? parentWindowHandle, IExtensibilityDialogFactory extensibilityDialogFactory, HostInfo hostInfo);
        bool IsAuthenticated { get; }
    }
}

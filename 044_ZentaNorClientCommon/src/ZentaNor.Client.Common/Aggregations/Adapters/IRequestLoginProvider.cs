/*
 * Extends ILoginProvider with a bool TryLogin, an IsAuthenticated flag, and an extensibility login
 * that takes client credentials, an optional parent window handle, a dialog factory and host info;
 * raiseEvent defaults to true.
 */
using ZentaNor.Client.Common.Models;
using System;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IRequestLoginProvider : ILoginProvider
    {
        bool TryLogin();

        bool ExtensibilityLogin(string title, string clientId, string clientSecret, IntPtr? parentWindowHandle, IExtensibilityDialogFactory extensibilityDialogFactory, HostInfo hostInfo, bool raiseEvent = true);

        bool IsAuthenticated { get; }
    }
}

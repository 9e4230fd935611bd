/*
 * Shows a login UI, optionally parented to a window handle, and returns a bool.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface ILoginProvider
{
    bool ShowLogin(IntPtr? parentWindowHandle = null, bool showConfirmation = false, bool bypassOfflineMode = false);
}

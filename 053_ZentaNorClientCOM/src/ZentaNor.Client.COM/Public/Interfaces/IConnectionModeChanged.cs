using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines methods that are invoked by COM automation clients to determine weather RenviDex is running in online or offline mode.
/// </summary>
[ComVisible(true)]
[Guid("361a556e-f5ae-43f4-9a68-2766e4d76e02")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IConnectionModeChanged
{
    /// <summary>
    /// Returns TRUE if RenviDex is running in offline mode.
    /// </summary>
    [DispId(1)]
    bool IsRenviDexInOfflinemode();
}

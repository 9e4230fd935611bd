using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the entity, which holds the connection mode changed result.
/// </summary>
[ComVisible(true)]
[Guid("9f486aa7-36ac-4d6b-b315-fd33c3e7c53e")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IConnectionModeChangedEventArg
{
    /// <summary>
    /// Gets the result if RenviDex is in offline mode.
    /// </summary>
    [DispId(1)]
    bool IsInOfflineMode { get; }
}

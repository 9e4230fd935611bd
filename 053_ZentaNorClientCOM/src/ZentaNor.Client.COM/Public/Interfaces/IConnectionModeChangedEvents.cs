using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the conection mode changed events.
/// </summary>
[ComVisible(true)]
[Guid("b10dfce5-2d46-4ccb-afc3-9b36e07318a0")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IConnectionModeChangedEvents
{
    /// <summary>
    /// Defines the connection mode changed method that is executed when a connection mode event has been raised.
    /// </summary>
    [DispId(1)]
    void ConnectionModeChangedEvent(object sender, IConnectionModeChangedEventArg arg);
}

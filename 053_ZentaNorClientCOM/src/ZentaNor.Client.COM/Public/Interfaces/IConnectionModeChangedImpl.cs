/*
 * Extends IConnectionModeChanged with a CLR connection-mode-changed event.
 */
namespace ZentaNor.Client.COM.Interfaces;

public interface IConnectionModeChangedImpl : IConnectionModeChanged
{
    event ConnectionModeChangedEventHandler ConnectionModeChangedEvent;
}

/*
 * Exposes the online/offline state to COM clients. The offline query and the change event both
 * forward to the implementation object, which answers the query and raises the event.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("41690669-31e5-4638-962c-bfc4f57bc42c")]
    [ProgId("ZentaNor.ConexionModeChanged")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IConnectionModeChangedEvents))]
    public class ConnectionModeChanged : StandardOleMarshalObject, IConnectionModeChanged
    {
        [ComVisible(false)]
        public IConnectionModeChangedImpl ConnectionModeChangedImpl { get; set; }

        public ConnectionModeChanged(IConnectionModeChangedImpl connectionModeChangedImpl)
        {
            ConnectionModeChangedImpl = connectionModeChangedImpl;
        }

        /// <summary>
        /// Handlers subscribe to the implementation's event directly, so a remove must pass the
        /// same delegate that was added.
        /// </summary>
        public event ConnectionModeChangedEventHandler ConnectionModeChangedEvent
        {
            add => ConnectionModeChangedImpl.ConnectionModeChangedEvent += value;
            remove => ConnectionModeChangedImpl.ConnectionModeChangedEvent -= value;
        }

        public bool IsRenviDexInOfflinemode()
        {
            return ConnectionModeChangedImpl.IsRenviDexInOfflinemode();
        }
    }
}

/*
 * Dispatch interface whose single method matches SplunkLoggingEventHandler, so COM clients can
 * receive logging results as events.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("744C1034-4A37-4E92-A1B0-5F72AE4D960E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISplunkLoggingEvents
    {
        [DispId(1)]
        void SplunkLoggingResultEvent(object sender, ISplunkLoggingEventArg arg);
    }
}

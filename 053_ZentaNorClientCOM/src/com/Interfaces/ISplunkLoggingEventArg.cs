/*
 * Payload for SplunkLoggingResultEvent, carrying only the integer result code at dispatch ID 1.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("48E64508-9D13-444A-BFC0-29BEC04FF8E4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISplunkLoggingEventArg
    {
        [DispId(1)]
        int Result { get; }
    }
}

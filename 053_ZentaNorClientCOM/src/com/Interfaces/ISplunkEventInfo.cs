/*
 * Descriptive string fields attached to a logged event, including caller, severity, process and
 * thread details. None carry a DispId, so their dispatch IDs are left to the runtime's defaults.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("CCD3AD7F-1B65-4103-90D0-2EA35C20279A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISplunkEventInfo
    {
        string Caller { get; set; }

        string Severity { get; set; }

        string EnvironmentInfo { get; set; }

        string ProcessId { get; set; }

        string ProcessName { get; set; }

        string ThreadId { get; set; }

        string ThreadName { get; set; }
    }
}

/*
 * Signature of SplunkLoggingResultEvent in ISplunkLoggingImpl and ISplunkLoggingProxy.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(false)]
    public delegate void SplunkLoggingEventHandler(object sender, ISplunkLoggingEventArg arg);
}

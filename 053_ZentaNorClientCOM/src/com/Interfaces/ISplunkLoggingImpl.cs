/*
 * Extends the COM-visible logging interface with a .NET SplunkLoggingResultEvent event.
 */
namespace ZentaNor.Client.COM.Interfaces
{
    public interface ISplunkLoggingImpl : ISplunkLogging
    {
        event SplunkLoggingEventHandler SplunkLoggingResultEvent;
    }
}

/*
 * Counterpart of ISplunkLogging without COM attributes, adding the result event. LogEvent and its
 * info and data parameters carry the journal attributes; raiseEvent does not.
 */
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface ISplunkLoggingProxy
    {
        event SplunkLoggingEventHandler SplunkLoggingResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        ISplunkLoggingResult CheckResult();

        [JournalMethod]
        void LogEvent(
            [JournalParameter] ISplunkEventInfo eventInfo,
            [JournalParameter] ISplunkEventData eventData,
            bool raiseEvent = true);
    }
}

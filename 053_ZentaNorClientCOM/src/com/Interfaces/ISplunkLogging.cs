/*
 * COM entry point for event logging. It takes an authorization context, logs an event built from
 * event info plus key/value data, and exposes a polled result through CheckResult; raiseEvent
 * defaults to true.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("9B958413-B76C-4755-9218-2FF73D3E193D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISplunkLogging
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        ISplunkLoggingResult CheckResult();

        [DispId(3)]
        void LogEvent(ISplunkEventInfo eventInfo, ISplunkEventData eventData, bool raiseEvent = true);
    }
}

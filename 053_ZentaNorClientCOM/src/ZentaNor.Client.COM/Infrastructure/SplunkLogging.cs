/*
 * Exposes event logging to COM by forwarding each member, including the accessors of
 * SplunkLoggingResultEvent, to one injected implementation. LogEvent hands over the event info and
 * event data objects together with raiseEvent. The wrapper neither inspects them nor stores
 * results, so CheckResult returns what the implementation holds.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("5DEC2381-06F5-4F48-AF35-62CA4B8C51E1")]
    [ProgId("ZentaNor.SplunkLogging")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(ISplunkLoggingEvents))]
    public class SplunkLogging : StandardOleMarshalObject, ISplunkLogging
    {
        /// <summary>
        /// Hidden from COM. The constructor accepts a null implementation, which only fails on the
        /// first forwarded call.
        /// </summary>
        [ComVisible(false)]
        public ISplunkLoggingImpl SplunkLoggingImpl { get; set; }

        public SplunkLogging(ISplunkLoggingImpl splunkLoggingImpl)
        {
            SplunkLoggingImpl = splunkLoggingImpl;
        }

        public event SplunkLoggingEventHandler SplunkLoggingResultEvent
        {
            add => SplunkLoggingImpl.SplunkLoggingResultEvent += value;
            remove => SplunkLoggingImpl.SplunkLoggingResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            SplunkLoggingImpl.SetAuthorizationContext(context);
        }

        public ISplunkLoggingResult CheckResult()
        {
            return SplunkLoggingImpl.CheckResult();
        }

        public void LogEvent(ISplunkEventInfo eventInfo, ISplunkEventData eventData, bool raiseEvent = true)
        {
            SplunkLoggingImpl.LogEvent(eventInfo, eventData, raiseEvent);
        }
    }
}

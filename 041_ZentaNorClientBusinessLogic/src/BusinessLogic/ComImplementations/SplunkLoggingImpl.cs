/*
 * Forwards event logging to an injected proxy. LogEvent hands the event info and data on with the
 * raiseEvent flag. The outcome is available through SplunkLoggingResultEvent, attached directly to
 * the proxy, or through CheckResult.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class SplunkLoggingImpl : ISplunkLoggingImpl
    {
        private readonly ISplunkLoggingProxy splunkLoggingProxy;

        public SplunkLoggingImpl(ISplunkLoggingProxy splunkLoggingProxy)
        {
            this.splunkLoggingProxy = splunkLoggingProxy;
        }

        public event SplunkLoggingEventHandler SplunkLoggingResultEvent
        {
            add
            {
                this.splunkLoggingProxy.SplunkLoggingResultEvent += value;
            }

            remove
            {
                this.splunkLoggingProxy.SplunkLoggingResultEvent -= value;
            }
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.splunkLoggingProxy.SetAuthorizationContext(context);
        }

        public ISplunkLoggingResult CheckResult()
        {
            return this.splunkLoggingProxy.CheckResult();
        }

        /// <summary>
        /// No window handle is involved, so unlike the dialog wrappers nothing is checked before
        /// forwarding. Both arguments go on unchanged.
        /// </summary>
        public void LogEvent(ISplunkEventInfo eventInfo, ISplunkEventData eventData, bool raiseEvent = true)
        {
            this.splunkLoggingProxy.LogEvent(eventInfo, eventData, raiseEvent);
        }
    }
}

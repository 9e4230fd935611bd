/*
 * Passes log requests, result checks, the authorization context and result-event subscriptions
 * straight to the logging proxy, without tracing or error handling.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
  public class SplunkLoggingImpl : ISplunkLoggingImpl
  {
    private readonly ISplunkLoggingProxy splunkLoggingProxy;

    public SplunkLoggingImpl(ISplunkLoggingProxy splunkLoggingProxy)
    {
      this.splunkLoggingProxy = splunkLoggingProxy;
    }


    #region ISplunkLogging implementation

    public event SplunkLoggingEventHandler SplunkLoggingResultEvent
    {
      add
      {
        splunkLoggingProxy.SplunkLoggingResultEvent += value;
      }

      remove
      {
        splunkLoggingProxy.SplunkLoggingResultEvent -= value;
      }
    }

    public void SetAuthorizationContext(IAuthorizationContext context)
    {
      splunkLoggingProxy.SetAuthorizationContext(context);
    }

    public ISplunkLoggingResult CheckResult()
    {
      return splunkLoggingProxy.CheckResult();
    }

    /// <summary>
    /// The event info, event data and raiseEvent flag reach the proxy unchanged; raiseEvent
    /// defaults to true.
    /// </summary>
    public void LogEvent(ISplunkEventInfo eventInfo, ISplunkEventData eventData, bool raiseEvent = true)
    {
      splunkLoggingProxy.LogEvent(eventInfo, eventData, raiseEvent);
    }

    #endregion
  }
}

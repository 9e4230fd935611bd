using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    /// <summary>
    /// Saves the state of an item shortly after it is shown, once Outlook has loaded it; that state is what a later
    /// change of the item is measured against.
    /// </summary>
    public class OutlookItemCheckingStateService : IOutlookItemCheckingStateService
    {
        public static readonly TimeSpan GettingItemStateDelay = TimeSpan.FromSeconds(1);

        private readonly IExceptionLogger _exceptionLogger;

        public OutlookItemCheckingStateService(IExceptionLogger exceptionLogger)
        {
            _exceptionLogger = exceptionLogger;
        }

        public void GettingItemStateTimerStart(Func<bool, bool, Task> updateState)
        {
            Timer timer = null;
            timer = new Timer(async _ =>
            {
                timer.Dispose();
                try
                {
                    await updateState(true, false);
                }
                catch (Exception ex)
                {
                    _exceptionLogger.Log(ex);
                }
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(GettingItemStateDelay, Timeout.InfiniteTimeSpan);
        }
    }
}

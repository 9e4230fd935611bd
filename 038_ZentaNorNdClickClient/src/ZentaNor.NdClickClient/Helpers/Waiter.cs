/*
 * Polls a boolean condition every 250 ms until it turns true or a time limit passes, then throws
 * TimeoutException. The instance path clears the shared release flag before and after waiting. The
 * read-only PDF check uses a 180000 ms (three-minute) limit, about 720 polls. A static overload
 * runs the same loop with a caller-chosen limit, message and delay, and never touches the flag.
 */
using ZentaNor.NdClick.Contracts.Interfaces;
using System;
using System.Threading;

namespace ZentaNor.NdClickClient.Helpers
{
    public class Waiter : IWaiter
    {
        #region Private constants

        private const int RetryRateDelay = 250;

        private const string TimeoutExceptionMessage = "Timeout exceeded.";

        #endregion

        #region Private fields

        private IReleaseWaiterHelper releaseWaiterHelper;

        #endregion

        #region Constructors

        public Waiter(IReleaseWaiterHelper releaseWaiterHelper)
        {
            this.releaseWaiterHelper = releaseWaiterHelper;
        }

        #endregion

        #region Public methods

        public void ForCheckOpenReadOnlyPdfResult(Func<bool> condition)
        {
            ForResult(condition, 180000);
        }

        public static void For(Func<bool> condition, int timeoutMilliSeconds, string timeoutExceptionMessage, int retryRateDelay)
        {
            var startDateTime = DateTime.Now;
            while (!condition())
            {
                if ((DateTime.Now - startDateTime).TotalMilliseconds >= timeoutMilliSeconds)
                {
                    throw new TimeoutException(timeoutExceptionMessage);
                }

                Thread.Sleep(retryRateDelay);
            }
        }

        #endregion

        #region Private methods

        private void ForResult(Func<bool> condition, int timeoutMilliSeconds = 60000, Func<bool> additionalCondition = null)
        {
            var startDateTime = DateTime.Now;
            this.releaseWaiterHelper.ResetReleaseWaiter();
            // The condition is evaluated before the timeout check, so a condition that is already
            // true returns at once without sleeping. When additionalCondition is null, only
            // condition ends the loop. The limit can be overshot by up to one delay plus the time
            // taken to evaluate the condition.
            while (!condition() && (additionalCondition == null || !additionalCondition()))
            {
                if ((DateTime.Now - startDateTime).TotalMilliseconds >= timeoutMilliSeconds)
                {
                    this.releaseWaiterHelper.ResetReleaseWaiter();
                    throw new TimeoutException(TimeoutExceptionMessage);
                }

                Thread.Sleep(RetryRateDelay);
            }

            this.releaseWaiterHelper.ResetReleaseWaiter();
        }

        #endregion
    }
}

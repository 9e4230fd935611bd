/*
 * Unity interception handler that repeats the call while the returned OperationResult reports 502,
 * 503, 504 or 429. It sleeps between attempts, starting at INITIAL_DELAY and doubling each time.
 * Every third gateway-type error expires the target's base-URI cookies and restarts the delay
 * without sleeping. An exception or a zero status ends the loop at once, and any other status ends
 * it after one call. The last result is returned.
 */
using System.Linq;
using System.Net;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class OperationRetryHandler : ICallHandler
    {
        /// <summary>
        /// Gateway-type statuses counted in errorsCount; 429 is counted separately as a slow-down.
        /// </summary>
        private static readonly HttpStatusCode[] retryHttpStatuses = new[]
        {
            HttpStatusCode.BadGateway,
            HttpStatusCode.ServiceUnavailable,
            HttpStatusCode.GatewayTimeout
        };

        /// <summary>
        /// CanRetry allows fewer than MAX_SLOW_DOWNS 429 replies, fewer than MAX_RETRIES gateway
        /// errors, and fewer than MAX_RETRIES of both together.
        /// </summary>
        public const int MAX_RETRIES = 9;
        public const int MAX_SLOW_DOWNS = 5;
        public const int ERROR_ATTEMPTS_COOKIES_RESET_COUNT = 3;
        public const int INITIAL_DELAY = 2000;

        private readonly ITaskFactoryHelper taskFactoryHelper;

        public OperationRetryHandler(ITaskFactoryHelper taskFactoryHelper)
        {
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var nextMethodInvoker = getNext();
            // initial delay. will grow twice each attempt
            int delay = INITIAL_DELAY;
            int errorsCount = 0;
            int slowDownRequestsCount = 0;
            var shouldRetry = false;

            IMethodReturn result;
            do
            {
                shouldRetry = false;

                result = nextMethodInvoker(input, getNext);

                // A thrown exception maps to 0, as does an OperationResult whose HttpStatusCode is
                // 0; both stop at once.
                var statusCode = result.Exception == null ? ((OperationResult)result.ReturnValue).HttpStatusCode : 0;
                if (statusCode == 0) break;

                if (IsResponseCodeRetriable(statusCode))
                {
                    shouldRetry = true;
                    errorsCount++;
                    // With 503 every time, the sleeps are 2000 and then 4000. The third error
                    // expires cookies and retries immediately with the delay back at 2000, and
                    // errors four to eight repeat this. The ninth makes CanRetry false, giving
                    // nine calls in all.
                    if (errorsCount % ERROR_ATTEMPTS_COOKIES_RESET_COUNT == 0)
                    {
                        ((IOperationalDradaZo)input.Target).ExpireBaseUriCookies();

                        //reset interval, so we can give another 3 attempts to establish connection
                        delay = INITIAL_DELAY;
                        // In a do-while, continue jumps to the loop condition, so this pass skips
                        // the sleep but still stops when CanRetry fails.
                        continue;
                    }
                }
                if (IsTooManyRequestsCode(statusCode))
                {
                    shouldRetry = true;
                    slowDownRequestsCount++;
                }

                // Checked before sleeping so no delay is spent when no attempt follows; with only
                // 429 replies, the fifth stops here after four sleeps.
                if (!CanRetry(slowDownRequestsCount, errorsCount))
                    break;

                if (shouldRetry)
                {
                    // 2,4,8,16,32,64,128....
                    taskFactoryHelper.ThreadSleep(delay);
                    // Doubles the delay for the next pass; only the cookie-expiry path resets it.
                    delay <<= 1;
                }
            } while (shouldRetry && CanRetry(slowDownRequestsCount, errorsCount));

            return result;
        }

        public int Order { get; set; }

        private static bool CanRetry(int slowDownRequestsCount, int errorsCount)
        {
            return slowDownRequestsCount < MAX_SLOW_DOWNS && // allow only 5 attempts for 'too many calls'
                   errorsCount < MAX_RETRIES &&
                   slowDownRequestsCount + errorsCount < MAX_RETRIES;
        }

        private static bool IsResponseCodeRetriable(int responseCode)
        {
            return retryHttpStatuses.Contains((HttpStatusCode)responseCode);
        }

        private static bool IsTooManyRequestsCode(int responseCode)
        {
            return responseCode == 429;
        }
    }
}

/*
 * Acts as a Unity interception call handler that repeats a call while its OperationResult carries
 * a gateway error (502, 503, 504) or a 429 status. The two kinds of failure are counted
 * separately, and each failed attempt waits a doubling delay. Every third gateway error instead
 * expires the API cookies for the current host and retries at once with the delay reset. The last
 * result is returned, whether it succeeded or not.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.Helpers;
using ZentaNor.Rest.Client.Helpers;
using Trinet.Core.IO.Ntfs;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class OperationRetryHandler : ICallHandler
    {
        /// <summary>
        /// Position of this handler in the interception pipeline.
        /// </summary>
        public int Order { get; set; }

        public const int MAX_RETRIES = 9;
        public const int MAX_SLOW_DOWNS = 5;
        public const int ERROR_ATTEMPTS_COOKIES_RESET_COUNT = 3;
        public const int INITIAL_DELAY = 2000;

        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public OperationRetryHandler(ITaskFactoryHelper taskFactoryHelper, IHostSettingsProvider hostSettingsProvider)
        {
            this.taskFactoryHelper = taskFactoryHelper;
            this.hostSettingsProvider = hostSettingsProvider;
        }


        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            IMethodReturn lastResult;
            var wrapper = getNext();
            var delay = INITIAL_DELAY;

            var errorAttemptsCount = 0;
            var slowDownRequestCount = 0;
            bool isErrorResponse;

            do
            {
                isErrorResponse = false;


                lastResult = wrapper(input, getNext);

                // A call that threw yields code 0, and so does a result whose HttpStatusCode is 0.
                // Both end the loop, and the result is returned as it is.
                var responseCode = lastResult.Exception == null ? ((OperationResult)lastResult.ReturnValue).HttpStatusCode : 0;
                if (responseCode == 0)
                    break;

                if (IsResponseCodeRetriable(responseCode))
                {
                    isErrorResponse = true;
                    errorAttemptsCount++;
                    // On the third, sixth and ninth gateway error the cookies are expired and
                    // continue jumps to the loop condition, so the next attempt runs without
                    // sleeping. After the ninth error the condition fails and the loop ends.
                    if (errorAttemptsCount % ERROR_ATTEMPTS_COOKIES_RESET_COUNT == 0)
                    {
                        var uri = NdApiUrlFormatHelper.GetApiUriForHost(hostSettingsProvider.GetCurrentSettings().Name);
                        var cookies = ZentaNor.Client.Common.Infrastructure.CookieContainer.Current.GetCookies(uri).OfType<Cookie>().ToList();
                        foreach (var cookie in cookies)
                        {
                            cookie.Expired = true;
                        }

                        delay = INITIAL_DELAY;
                        continue;
                    }
                }

                if (IsTooManyRequestsCode(responseCode))
                {
                    isErrorResponse = true;
                    slowDownRequestCount++;
                }

                // Five 429 responses stop the loop after the fifth call. At most nine attempts
                // fail in total, whatever the mix.
                var canRetry = CanRetry(slowDownRequestCount, errorAttemptsCount);

                if (!canRetry)
                {
                    break;
                }

                if (isErrorResponse)
                {
                    // Pure gateway errors wait 2000, then 4000, then reset the delay; pure 429s
                    // wait 2000, 4000, 8000 and 16000.
                    taskFactoryHelper.ThreadSleep(delay);
                    delay <<= 1;
                }
            }
            while (isErrorResponse && CanRetry(slowDownRequestCount, errorAttemptsCount));

            return lastResult;
        }

        private static readonly HttpStatusCode[] retryHttpStatuses =
        {
            HttpStatusCode.BadGateway,
            HttpStatusCode.ServiceUnavailable,
            HttpStatusCode.GatewayTimeout
        };

        /// <summary>
        /// Allows another attempt only while fewer than five 429s, fewer than nine gateway errors
        /// and fewer than nine failures in all have been seen.
        /// </summary>
        private static bool CanRetry(int slowDownRequestsCount, int errorsCount)
            => slowDownRequestsCount < MAX_SLOW_DOWNS && errorsCount < MAX_RETRIES &&
                (slowDownRequestsCount + errorsCount < MAX_RETRIES);

        private static bool IsResponseCodeRetriable(int responseCode)
            => retryHttpStatuses.Contains((HttpStatusCode)responseCode);

        private static bool IsTooManyRequestsCode(int responseCode)
            => responseCode == 429;
    }
}

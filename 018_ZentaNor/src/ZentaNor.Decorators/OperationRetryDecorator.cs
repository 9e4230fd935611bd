/*
 * Decides whether to retry a failed call from its HTTP status, sleeping between attempts with a
 * doubling delay. The delay and the count of 429 responses live in the call's InvocationContext.
 * They are written back in a finally block, so they carry over between retries of the same call.
 * Bad Gateway, Service Unavailable and Gateway Timeout raise RetryCount, 429 raises the slow-down
 * count, and CanRetry caps both.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.Helpers;
using ZentaNor.Rest.Client.Helpers;
using System.Linq;
using System.Net;

namespace ZentaNor.Decorators
{
    public class OperationRetryDecorator : IOperationRetryDecorator
	{
		private readonly ITaskFactoryHelper taskFactoryHelper;
		private readonly IHostSettingsProvider hostSettingsProvider;

		private const int MaxRetries = 9;
		private const int MaxSlowDowns = 5;
		/// <summary>
		/// On every third retriable error the API cookies are expired and the retry goes ahead at
		/// once, without sleeping.
		/// </summary>
		private const int ErrorAttemptsCookiesResetCount = 3;
		private const int InitialDelay = 2000; // 2 sec second delay
		private const int TooManyRequestsStatusCode = 429;

		private readonly static HttpStatusCode[] retryHttpStatuses = new[]
		{
			HttpStatusCode.BadGateway,
			HttpStatusCode.ServiceUnavailable,
			HttpStatusCode.GatewayTimeout
		};

		public OperationRetryDecorator(ITaskFactoryHelper taskFactoryHelper, IHostSettingsProvider hostSettingsProvider)
		{
			this.taskFactoryHelper = taskFactoryHelper;
			this.hostSettingsProvider = hostSettingsProvider;
		}

		public bool ShouldRetry(CallInformation callInfo, RetryContext retryContext)
		{
			// keep the delay (and sometimes the number of slow-down requests) between the
			// attempts to supplement the retry context
			var delay = InitialDelay;
			if (callInfo.InvocationContext.ContainsKey("delay"))
			{
				delay = (int)callInfo.InvocationContext["delay"];
			}

			var slowDownRequestsCount = 0;
			if (callInfo.InvocationContext.ContainsKey("slowDownRequestsCount"))
			{
				slowDownRequestsCount = (int)callInfo.InvocationContext["slowDownRequestsCount"];
			}

			try
			{
				var retry = false;

				// A status on the exception takes precedence over one on the returned result. When
				// neither carries one, the call is not retried.
				var responseCode = (retryContext.Exception as DradaZoException)?.HttpStatusCode
								   ?? (retryContext.ExecutionResult as OperationResult)?.HttpStatusCode
								   ?? 0;

				if (responseCode == 0)
				{
					return false;
				}

				if (IsResponseCodeRetriable(responseCode))
				{
					retry = true;
					retryContext.RetryCount++;

					// every 3rd attempt expire the cookies
					// thus we try to get a new cookie for the session
					if (retryContext.RetryCount % ErrorAttemptsCookiesResetCount == 0)
					{
						var apiUrl = NdApiUrlFormatHelper.GetApiUriForHost(hostSettingsProvider.GetCurrentSettings().Name);
						var cookies = ZentaNor.Client.Common.Infrastructure.CookieContainer.Current.GetCookies(apiUrl).OfType<Cookie>();
						foreach (var cookie in cookies)
						{
							cookie.Expired = true;
						}

						// reset delay to the initial value after the cookies were expired
						delay = InitialDelay;

						return true;
					}
				}

				// A 429 does not raise RetryCount, so it counts only against MaxSlowDowns and the
				// combined limit.
				if (IsTooManyRequestsCode(responseCode))
				{
					retry = true;
					slowDownRequestsCount++;
				}

				// With RetryCount 6 and three 429 responses, the sum reaches 9, which equals
				// MaxRetries, so no retry follows.
				if (!CanRetry(slowDownRequestsCount, retryContext.RetryCount))
				{
					return false;
				}

				if (retry)
				{
					// For repeated 503 responses: retries 1 and 2 sleep 2000 and 4000 ms. Retry 3
					// expires the cookies and resets the delay. Retries 4 and 5 sleep 2000 and
					// 4000 ms again.
					taskFactoryHelper.ThreadSleep(delay);

					// Implement back-off policy
					// Wait will increase 2 seconds --> 4 seconds --> 8 seconds
					delay <<= 1;
				}

				return retry && CanRetry(slowDownRequestsCount, retryContext.RetryCount);
			}
			finally
			{
				callInfo.InvocationContext["delay"] = delay;
				callInfo.InvocationContext["slowDownRequestsCount"] = slowDownRequestsCount;
			}
		}

		private static bool CanRetry(int slowDownRequestsCount, int errorsCount)
		{
			return slowDownRequestsCount < MaxSlowDowns && errorsCount < MaxRetries && slowDownRequestsCount + errorsCount < MaxRetries;
		}

		private static bool IsResponseCodeRetriable(int responseCode)
		{
			return retryHttpStatuses.Contains((HttpStatusCode)responseCode);
		}

		private static bool IsTooManyRequestsCode(int responseCode)
		{
			return responseCode == TooManyRequestsStatusCode;
		}
	}
}

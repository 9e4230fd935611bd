/*
 * Wraps a proxied REST call in a retry loop: the call runs once, and while its OperationResult
 * shows a connection failure or an HTTP status of 500 or more, it runs again after a pause, at
 * most three more times. Pauses grow by 1000 ms a step (1000, 2000, 3000), so a call that keeps
 * failing runs four times with six seconds of waiting. The caller gets the last result, failed or
 * not.
 */
using Castle.DynamicProxy;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.Rest.Client;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interception
{
    /// <summary>
    /// Calls a REST method again, after a growing pause, while it fails on the connection or with a server error.
    /// </summary>
    public class RetryHttpErrorsInterceptor : IInterceptor
    {
        private const int RetryCount = 3;
        private const int FirstDelayMilliseconds = 1000;

        private readonly ITaskHelper taskHelper;
        private readonly ILoggerProvider loggerProvider;

        public RetryHttpErrorsInterceptor(ITaskHelper taskHelper, ILoggerProvider loggerProvider)
        {
            this.taskHelper = taskHelper;
            this.loggerProvider = loggerProvider;
        }

        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();

            // The condition reads the newest ReturnValue on each pass; a return value that is not
            // an OperationResult becomes null and ends the loop at once.
            for (var attempt = 1; attempt <= RetryCount && IsTransient(invocation.ReturnValue as OperationResult); attempt++)
            {
                loggerProvider.Jobs.Debug("Retrying {0} ({1} of {2}) after {3}.", invocation.Method.Name, attempt, RetryCount, invocation.ReturnValue);
                taskHelper.Delay(FirstDelayMilliseconds * attempt);
                invocation.Proceed();
            }
        }

        private static bool IsTransient(OperationResult result)
        {
            // Null and successful results are never retried, and neither are other failures such
            // as a 404.
            if (result == null || result.IsSuccessful)
            {
                return false;
            }

            return result.Status == OperationStatus.ConnectionIssue ||
                   result.Status == OperationStatus.ConnectionFailed ||
                   result.Status == OperationStatus.NetworkConnectionFailure ||
                   result.HttpStatusCode >= 500;
        }
    }
}

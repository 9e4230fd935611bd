using System;
using Castle.DynamicProxy;
using ZentaNor.Rest.Client;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interception
{
    /// <summary>
    /// Remembers when and with which host the last REST call succeeded (shown on the dashboard).
    /// </summary>
    public class RestLastSyncInterceptor : IInterceptor
    {
        public static DateTime DatetimeUtc { get; private set; }

        public static string Host { get; private set; }

        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();

            if (invocation.ReturnValue is OperationResult result && result.IsSuccessful)
            {
                DatetimeUtc = DateTime.UtcNow;
                Host = ((IOperationalDradaZo)invocation.InvocationTarget).Host;
            }
        }
    }
}

/*
 * Counts an exception as a cancellation when it is an OperationCanceledException or derives from
 * it, or when it is an AggregateException with such a direct inner exception; nested aggregates
 * are not flattened.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using System;
    using System.Linq;

    public static class ExceptionExtensions
    {
        public static bool IsCancellationException(this Exception exception)
        {
            if (exception is OperationCanceledException)
            {
                return true;
            }

            if (!(exception is AggregateException aggregateException))
            {
                return false;
            }

            return aggregateException.InnerExceptions.Any(e => e is OperationCanceledException);
        }
    }
}

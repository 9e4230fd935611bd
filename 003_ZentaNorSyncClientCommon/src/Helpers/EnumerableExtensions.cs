/*
 * IsEmpty treats null as empty and reads at most one element. WithCancellation checks the token
 * before yielding each element, so the sequence ends quietly instead of throwing once cancellation
 * is requested.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            return enumerable == null || !enumerable.Any();
        }

        public static IEnumerable<T> WithCancellation<T>(this IEnumerable<T> enumerable, CancellationToken token)
        {
            return enumerable.TakeWhile(_ => !token.IsCancellationRequested);
        }
    }
}

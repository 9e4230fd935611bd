/*
 * Declares a cache keyed by expression trees: a caller passes a lambda that produces the result,
 * plus a lifetime, and can later invalidate that one entry or clear all. T must be a reference
 * type, which is why initialValue can default to null.
 */
using System;
using System.Linq.Expressions;

namespace ZentaNor.SyncClient.Common.Helpers
{
    public interface IMethodResultCache
    {
        T Get<T>(Expression<Func<T>> getResultExpression, int lifetime, T initialValue = null, bool ignoreCancellationToken = false)
            where T : class;

        void InvalidateCache<T>(Expression<Func<T>> getResultExpression, bool ignoreCancellationToken = false)
            where T : class;

        void Clear();
    }
}

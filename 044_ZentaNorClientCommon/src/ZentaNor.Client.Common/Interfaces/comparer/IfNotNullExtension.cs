/*
 * Null-guard helpers: the function form returns f(x) or defaultValue when x is null, and the
 * action form runs a only for non-null x.
 */
using System;

namespace ZentaNor.Client.Common.Interfaces
{
    public static class IfNotNullExtension
    {
        public static TResult NullCheck<TInput, TResult>(this TInput x, Func<TInput, TResult> f, TResult defaultValue = default(TResult))
        {
            // For a non-nullable value type, x is never null, so f always runs.
            return x != null ? f.Invoke(x) : defaultValue;
        }

        public static void NullCheck<TInput>(this TInput x, Action<TInput> a)
        {
            if (x != null)
            {
                a.Invoke(x);
            }
        }
    }
}

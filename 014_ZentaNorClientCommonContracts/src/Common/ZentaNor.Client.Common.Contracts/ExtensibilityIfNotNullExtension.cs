/*
 * Null-guard helpers that run a function or action only on a non-null receiver. The function form
 * returns the supplied default otherwise.
 */
using System;

namespace ZentaNor.Client.Common.Contracts
{
    public static class IfNotNullExtension
    {
        public static TResult NullCheck<TInput, TResult>(this TInput x, Func<TInput, TResult> f, TResult result = default)
        => (x != null) ? f(x): result;

        public static void NullCheck<TInput>(this TInput x, Action<TInput> a)
        {
            if (x != null)
            {
                a(x);
            }
        }
    }
}

/*
 * Caches method results in a named MemoryCache. The key is the called method's name plus string
 * forms of the argument values taken from the call expression. Get returns a cached entry, or
 * computes the value under a lock and stores it. InvalidateCache only hits the same entry when it
 * gets an equivalent call and the same ignoreCancellationToken flag. Null results are stored as a
 * DBNull placeholder, and an OperationResult that reports failure is never stored.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.Rest.Contracts.Models;
    using System;
    using System.Collections;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.Caching;
    using System.Text;
    using System.Threading;

    public class MethodResultCache : IMethodResultCache
    {
        /// <summary>
        /// Written into keys in place of a null argument, and in place of a cancellation token when
        /// tokens are ignored.
        /// </summary>
        private const string NullValue = "[NULL]";
        private readonly MemoryCache cache;
        private readonly object lockObject;

        public MethodResultCache(string cacheName)
        {
            this.cache = new MemoryCache(cacheName);
            this.lockObject = new object();
        }

        public T Get<T>(Expression<Func<T>> getResultExpression, int lifetime, T initialValue = null, bool ignoreCancellationToken = false) where T : class
        {
            // A call such as GetItems(5, "ab") keys as "GetItems:5:1#a1#b", because strings are
            // enumerable and are expanded character by character.
            var key = ignoreCancellationToken ? this.CreateKeyIgnoreCancellationTokenFor(getResultExpression) : this.CreateKeyFor(getResultExpression);

            var result = this.cache.Get(key);
            if (result != null)
            {
                // A cached null is stored as DBNull.Value, which "as T" turns back into null
                // without running the method again.
                return result as T;
            }

            lock (this.lockObject)
            {
                // it could be that the key has been added since last check, hence let's check again
                if (this.cache.Contains(key))
                {
                    return this.cache.Get(key) as T;
                }

                // The expression is compiled again on every cache miss.
                var func = getResultExpression.Compile();

                // A non-null initialValue is cached in place of a call, so the method is not
                // invoked at all on that miss.
                var operationResult = initialValue ?? func.Invoke();

                // do not cache the results with failures
                if (!(operationResult is OperationResult) || ((OperationResult)(object)operationResult).IsSuccessful)
                {
                    var policy = new CacheItemPolicy
                    {
                        AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(lifetime),
                    };

                    // MemoryCache does not accept null values, so DBNull.Value stands in for a
                    // null result.
                    this.cache.Set(key, (object)operationResult ?? DBNull.Value, policy);
                }

                return operationResult;
            }
        }

        public void InvalidateCache<T>(Expression<Func<T>> getResultExpression, bool ignoreCancellationToken = false) where T : class
        {
            var key = ignoreCancellationToken ? this.CreateKeyIgnoreCancellationTokenFor(getResultExpression) : this.CreateKeyFor(getResultExpression);

            this.cache.Remove(key);
        }

        public void Clear()
        {
            // Keys are copied to a list first so that no entry is removed while the cache is being
            // enumerated.
            foreach (var key in this.cache.Select(kvp => kvp.Key).ToList())
            {
                this.cache.Remove(key);
            }
        }

        private string CreateKeyIgnoreCancellationTokenFor<T>(Expression<Func<T>> getResultExpression) where T : class
        {
            // The expression body must be a method call. Each argument is compiled and invoked on
            // its own, so argument expressions run once for the key and again if the method itself
            // is invoked.
            var methodCallExpression = getResultExpression.Body as MethodCallExpression;

            var key = methodCallExpression.Arguments
                .Select(expression => Expression.Convert(expression, typeof(object)))
                .Select(member => Expression.Lambda<Func<object>>(member))
                .Select(expression => expression.Compile())
                .Select((func) =>
                {
                    var parameter = func.Invoke();

                    if (parameter == null)
                    {
                        return NullValue;
                    }

                    // A CancellationToken argument is written as "[NULL]", so calls that differ
                    // only by their token share one entry: Load(3, token) keys as "Load:3:[NULL]".
                    var paramValue = parameter is CancellationToken
                        ? null
                        : parameter;

                    return this.GetParameterString(paramValue);
                })
                .Where(value => value != null)
                .Aggregate(methodCallExpression.Method.Name, (current, s) => current + ":" + s);

            return key;
        }

        private string CreateKeyFor<T>(Expression<Func<T>> getResultExpression) where T : class
        {
            var methodCallExpression = getResultExpression.Body as MethodCallExpression;

            var key = methodCallExpression.Arguments
                .Select(expression => Expression.Convert(expression, typeof(object)))
                .Select(member => Expression.Lambda<Func<object>>(member))
                .Select(expression => expression.Compile())
                .Select((func) =>
                {
                    var parameter = func.Invoke();

                    return this.GetParameterString(parameter);
                })
                .Aggregate(methodCallExpression.Method.Name, (current, s) => current + ":" + s);

            return key;
        }

        private string GetParameterString(object parameter)
        {
            var parameterString = parameter == null ? NullValue : parameter.ToString();

            // unpack enumerators
            if (parameter is IEnumerable)
            {
                var sb = new StringBuilder();
                var items = ((IEnumerable)parameter);

                foreach (var item in items)
                {
                    // Each item is written as its length, then "#", then its text. So ["a", "bc"]
                    // gives "1#a2#bc", which stays distinct from ["ab", "c"], which gives
                    // "2#ab1#c".
                    var itemString = (item ?? NullValue).ToString();
                    sb.Append(itemString.Length).Append('#').Append(itemString);
                }

                parameterString = sb.ToString();

                // An empty sequence produces no text, so the key falls back to the sequence's own
                // ToString.
                if (string.IsNullOrEmpty(parameterString))
                {
                    parameterString = parameter.ToString();
                }
            }

            return parameterString;
        }
    }
}

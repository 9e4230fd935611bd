/*
 * Caches method call results given as expression trees. The key is the called method's name
 * followed by the string form of each argument. Get checks the cache without a lock, then computes
 * a missing value under a per-key lock and stores it for a lifetime in seconds. Values that are
 * not OperationResults, and successful OperationResults, are cached; failed OperationResults are
 * not. Remove, Clear and InvalidateCacheByFirstArguments delete entries by key or by key prefix.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
	using Interfaces;

	using ZentaNor.Rest.Client;

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Runtime.Caching;

	public class MethodResultCache
	{
		private const string NULL_VALUE = "[NULL]";

		private const string ENVELOPE_KEY_FORMAT = "{0}:{1}";

		private readonly MemoryCache cache;

		private readonly IExceptionLogger exceptionLogger;

		public MethodResultCache(string configName, IExceptionLogger exceptionLogger)
		{
			this.exceptionLogger = exceptionLogger;
			this.cache = new MemoryCache(configName);
		}

		/// <summary>
		/// The body must be a method call; otherwise the cast yields null and reading Arguments
		/// throws. Each argument is compiled and evaluated, and a null argument becomes "[NULL]".
		/// For example, () =&gt; svc.Load("a", null, 5) gives "Load:a:[NULL]:5". The call's target
		/// object is not part of the key.
		/// </summary>
		public string CreateKeyFor<T>(Expression<Func<T>> getResultExpression)
			where T : class
		{
			var memberCallExpression = getResultExpression.Body as MethodCallExpression;
			return memberCallExpression.Arguments
				.Select(expression => Expression.Convert(expression, typeof(object)))
				.Select(member => Expression.Lambda<Func<object>>(member))
				.Select(expression => expression.Compile())
				.Select(func => (func() ?? NULL_VALUE).ToString())
				.Aggregate(memberCallExpression.Method.Name, (current, s) => current + ":" + s);
		}

		/// <summary>
		/// Same key as CreateKeyFor, except that CancellationToken arguments also render as
		/// "[NULL]". Calls that differ only in their token therefore share an entry. Each argument
		/// may be evaluated up to three times.
		/// </summary>
		public string CreateKeyIgnoreCancellationTokenFor<T>(Expression<Func<T>> getResultExpression)
			where T : class
		{
			var memberCallExpression = getResultExpression.Body as MethodCallExpression;
			return memberCallExpression.Arguments
				.Select(expression => Expression.Convert(expression, typeof(object)))
				.Select(member => Expression.Lambda<Func<object>>(member))
				.Select(expression => expression.Compile())
				.Select(func =>
				{
					return (func() == null) ? NULL_VALUE :
						func().GetType() == typeof(System.Threading.CancellationToken) ? NULL_VALUE :
						func().ToString();
				})
				.Where(value => value != null)
				.Aggregate(memberCallExpression.Method.Name, (current, s) => current + ":" + s);
		}

		/// <summary>
		/// The ignoreCancellationToken flag must match the one passed to Remove for the same call,
		/// or the keys differ.
		/// </summary>
		public T Get<T>(Expression<Func<T>> getResultExpression, int lifetime, T initialValue = null, bool ignoreCancellationToken = false)
			where T : class
		{
			var key = ignoreCancellationToken
				? CreateKeyIgnoreCancellationTokenFor(getResultExpression)
				: CreateKeyFor(getResultExpression);

			var cachedValue = cache.Get(key);
			// A cached null is stored as DBNull.Value, so it is found here and comes back as null
			// through the as cast, without computing again.
			if (cachedValue != null) return cachedValue as T;

			// The lock is on an interned string, which is process-wide, so caches with the same
			// name share locks for equal keys. The check inside the lock stops a second caller
			// from computing a value that another caller has just stored.
			lock (string.Intern(cache.Name + "." + key))
			{
				if (cache.Contains(key)) return cache.Get(key) as T;
				var getResult = getResultExpression.Compile();
				T returnValue = initialValue;
				// A non-null initialValue is stored and returned instead of calling the method.
				if (initialValue is null)
				{
					returnValue = getResult();
				}

				var operationResult = returnValue as OperationResult;
				// Failed OperationResults are not stored, so the next call tries again.
				if (operationResult == null || operationResult.IsSuccessful)
				{
					var policy = new CacheItemPolicy
					{
						AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(lifetime),
					};
					object cacheValue = returnValue;
					cache.Set(key, cacheValue ?? DBNull.Value, policy);
				}

				return returnValue;
			}
		}

		public void Remove<T>(Expression<Func<T>> getResultExpression, bool ignoreCancellationToken = false)
			where T : class
		{
			var key = ignoreCancellationToken
			? CreateKeyIgnoreCancellationTokenFor(getResultExpression)
			: CreateKeyFor(getResultExpression);
			cache.Remove(key);
		}

		/// <summary>
		/// Clears the cache
		/// </summary>
		public void Clear()
		{
			// Keys are collected into a list first, then removed one by one.
			var keysToRemove = cache.Select(kvp => kvp.Key).ToList();
			foreach (var entry in keysToRemove)
			{
				cache.Remove(entry);
			}
		}

		public void InvalidateCacheByFirstArguments(string arg1, string arg2)
		{
			// For example, arguments "Load" and "a" remove every key starting with "Load:a". This
			// prefix matching also removes "Load:ab:..." entries.
			var envelopeKey = string.Format(ENVELOPE_KEY_FORMAT, arg1, arg2);
			cache.Where(item => item.Key.StartsWith(envelopeKey))
				.ToList()
				.ForEach(item => cache.Remove(item.Key));
		}
	}
}

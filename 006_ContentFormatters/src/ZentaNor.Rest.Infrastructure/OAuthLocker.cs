/*
 * Serializes work per client id: callers with the same id run their delegates one after another,
 * while different ids run in parallel. Each id gets its own lock object, created on first use and
 * kept for the life of the locker.
 */
using System;
using System.Collections.Concurrent;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure
{
    public class OAuthLocker : IOAuthLocker
    {
        private readonly ConcurrentDictionary<string, object> locks = new ConcurrentDictionary<string, object>();

        public T ExecuteLocked<T>(string clientId, Func<T> func)
        {
            // A null client id maps to the empty-string key, so null and "" share one lock.
            lock (locks.GetOrAdd(clientId ?? string.Empty, _ => new object()))
            {
                return func();
            }
        }

        public void ExecuteLocked(string clientId, Action action)
        {
            // The action is wrapped in a function with a dummy result so both overloads go through
            // the same lock.
            ExecuteLocked(clientId, () =>
            {
                action();
                return true;
            });
        }
    }
}

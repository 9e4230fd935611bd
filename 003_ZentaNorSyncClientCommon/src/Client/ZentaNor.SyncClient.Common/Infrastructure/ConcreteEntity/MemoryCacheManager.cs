/*
 * Wraps the process-wide MemoryCache.Default, so every instance shares one store. Entries get an
 * absolute expiry only when a lifetime is given.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using System;
using System.Runtime.Caching;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class MemoryCacheManager : ICacheManager
    {
        private readonly ObjectCache cache = MemoryCache.Default;

        public object Get(string key)
        {
            return cache[key];
        }

        public void Set(string key, object data, int? lifetime = null)
        {
            // MemoryCache rejects null values, so a null item is skipped and Get keeps returning
            // null for that key.
            if (data == null)
            {
                return;
            }

            // Lifetime is in seconds from now; 30 expires the entry at now + 30 s. Without it the
            // default policy sets no expiry.
            CacheItemPolicy policy = lifetime.HasValue
                 ? new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(lifetime.Value) }
                 : new CacheItemPolicy();

            cache.Set(new CacheItem(key, data), policy);
        }

        public void Remove(string key)
        {
            cache.Remove(key);
        }
    }
}

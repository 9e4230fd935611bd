using Newtonsoft.Json;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using System.Collections.Generic;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    internal static class ServiceStatisticsCache
    {
        /// <summary>
        /// Cache expiration time interval in seconds
        /// </summary>
        public const int CacheExpirationIntervalSeconds = 60;

        /// <summary>
        /// Cache identifiers. Correspond to <see cref="ServiceCache.Key"/>
        /// </summary>
        public const string RepositoryGroupsKey = "RepositoryGroup:{0}";

        /// <summary>
        /// Keys other than RepositoryGroupsKey are used as they are. RepositoryGroupsKey is a
        /// format string whose {0} must be filled in first.
        /// </summary>
        public const string CleanupFailedJobsIndex = "CleanupFailedJobsIndex";

        public const string DocumentsCountKey = "DocumentsCount";

        public const string DocumentsSyncedForLast24HKey = "DocumentsSyncedForLast24H";

        public const string FileStorageSizeKey = "FileStorageSize";

        public const string SyncErrorsForLast24HKey = "SyncErrorsForLast24H";

        /// <summary>
        /// Get cached values
        /// </summary>
        public static Dictionary<string, long> GetCachedValue(string key, LdServiceStorageDbContext context)
        {
            var cacheValue = context.ServiceCache.Find(key);

            // A missing key gives an empty dictionary, not null.
            if (cacheValue == null)
            {
                return new Dictionary<string, long>();
            }

            return JsonConvert.DeserializeObject<Dictionary<string, long>>(cacheValue.Value);
        }

        /// <summary>
        /// Get cache value by key and cabinet id.
        /// </summary>
        public static long GetCachedValue(string key, string cabinetId, LdServiceStorageDbContext context)
        {
            var values = GetCachedValue(key, context);

            // A cabinet without an entry reads as 0.
            if (values.ContainsKey(cabinetId) == false)
            {
                return 0;
            }

            return values[cabinetId];
        }

        /// <summary>
        /// Set cache value
        /// </summary>
        public static void AddOrUpdateValue(string key, string value, LdServiceStorageDbContext context)
        {
            var cacheValue = context.ServiceCache.Find(key);

            if (cacheValue == null)
            {
                cacheValue = new ServiceCache {Key = key};
                context.ServiceCache.Add(cacheValue);
            }

            cacheValue.Value = value;

            // SaveChanges writes every pending change in the given context, not only this cache
            // row.
            context.SaveChanges();
        }

        /// <summary>
        /// Convert the cache value to a specific type and return it or return null if cache value is invalid or doesn't exist.
        /// </summary>
        public static T GetValue<T>(string key, LdServiceStorageDbContext context)
        {
            var serviceCache = context.ServiceCache.Find(key)?.Value;

            // A missing key gives default(T), for example 0 for long and null for reference types.
            return serviceCache != null ? JsonConvert.DeserializeObject<T>(serviceCache) : default(T);
        }
    }
}

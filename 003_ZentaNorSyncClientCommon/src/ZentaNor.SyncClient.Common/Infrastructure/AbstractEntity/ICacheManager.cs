/*
 * Declares a cache of objects keyed by string, with get, remove, and set with an optional nullable
 * lifetime.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICacheManager
    {
        object Get(string key);

        void Set(string key, object data, int? lifetime = null);

        void Remove(string key);
    }
}

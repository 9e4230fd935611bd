/*
 * Builds a cache data manager for a call under a given key, and builds the key for a method call.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Caching.CacheDataManagers;

namespace ZentaNor.Decorators.Caching
{
    public interface ICacheDataFactory
    {
        BaseCacheDataManager CreateCacheDataManagerForCall(CallInformation callInfo, string cacheDataKey);
        string CreateMethodCallKey(CallInformation callInfo);
    }
}

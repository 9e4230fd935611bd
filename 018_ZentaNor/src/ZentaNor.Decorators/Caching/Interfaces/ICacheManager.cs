/*
 * Gets and saves per-method cache data with a lifetime, and invalidates entries by method
 * expression, by key predicate, or all at once.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Caching.CacheDataManagers;
using System;
using System.Linq.Expressions;

namespace ZentaNor.Decorators.Caching
{
    public interface ICacheManager
    {
        BaseCacheDataManager GetCacheDataManagerForMethod(CallInformation callInfo);

        object SaveCacheData(CallInformation callInfo, BaseCacheDataManager cacheDataManager, object result, int lifeTime);

        void InvalidateCacheDataForMethod<T>(Expression<Func<T>> methodExpression);

        void InvalidateKeys(Func<string, bool> predicate);

        void ClearCacheData();
    }
}

namespace ZentaNor.Decorators.Caching.CacheDataManagers;

using DecoratorAddin.Decorators;

/// <summary>
/// Stores the result as is and ignores call information and lifetime. Any invalidation is full.
/// </summary>
public class CacheDataManager : BaseCacheDataManager
{
    public CacheDataManager()
    {
    }

    /// <summary>
    /// A null result counts as not actual, so a method returning null is never served from this
    /// cache.
    /// </summary>
    public override bool CheckIsActual(CallInformation callInfo)
    {
        // если да, то значит данные есть и они актуальны
        return this.CachedMethodResult != null;
    }

    public override void UpdateCallInfo(CallInformation callInfo)
    {
        // ничего не делаем, нет необходимости обновлять никакую информацию о вызове
    }

    public override void UpdateCachedResult(CallInformation callInfo, object result, int lifeTime)
    {
        // сохраняем данные вызова как есть
        CachedMethodResult = result;
    }

    public override bool InvalidateCachedData(CallInformation callInfo)
    {
        // полностью удаляем данные об этом вызове из кеша
        return true;
    }
}

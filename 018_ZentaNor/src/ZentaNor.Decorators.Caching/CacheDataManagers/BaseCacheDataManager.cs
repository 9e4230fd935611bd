namespace ZentaNor.Decorators.Caching.CacheDataManagers;

using System;
using System.Threading;
using DecoratorAddin.Decorators;

/// <summary>
/// Holds the cached result for one key, plus a gate that callers wait on while that result is
/// loading.
/// </summary>
public abstract class BaseCacheDataManager : IDisposable
{
    private ManualResetEventSlim dataLoadingLocker;

    public BaseCacheDataManager()
    {
        // Created signaled, so waiters pass until StartDataLoadingOperation resets it.
        this.dataLoadingLocker = new ManualResetEventSlim(true);
    }

    public string CacheDataKey { get; protected set; }

    public object CachedMethodResult { get; protected set; }

    /// <summary>
    /// Checks is cached method result actual. Should match given method call information with method call key initial values.
    /// If call information is not actual than cached method return data should be removed.
    /// </summary>
    /// <param name="callInfo">method call information</param>
    /// <returns>method call is actual</returns>
    public abstract bool CheckIsActual(CallInformation callInfo);

    /// <summary>
    /// This method intended to call original method meet an empty cache. 
    /// It memorizes all other call data manager objects. 
    /// In case when data becomes actual, all method calls changes should be memorized by call data manager object. 
    /// Memorized data will be used in order to update cached data. 
    /// E.g. in case of ceching &quot;paginated&quot; data this method allows to catch all changes made by user: paging call parameters, 
    /// sorting parameters, filter parameters etc. 
    /// Memorized data will be used to leave only acual method cached data and invalidate partly or fully changed data
    /// without losing common cached data    /// </summary>
    /// <param name="callInfo">method call information</param>
    public abstract void UpdateCallInfo(CallInformation callInfo);

    /// <summary>
    /// Updates cached method call results.
    /// </summary>
    /// <param name="result">method call result</param>
    ///<param name="lifeTime">Cached data lifetime in seconds</param>

    public abstract void UpdateCachedResult(CallInformation callInfo, object result, int lifeTime);

    /// <summary>
    /// Tries to find cached data that match the specified call information and if correspond, invalidates them
    /// </summary>
    /// <param name="callInfo">method call information</param>
    /// <returns>method cached data was invalidated fully (true) or partly (false)</returns>
    public abstract bool InvalidateCachedData(CallInformation callInfo);

    /// <summary>
    /// Blocks while a load is in progress. After Dispose the locker is null, and Wait, Reset and
    /// Set do nothing.
    /// </summary>
    public void WaitDataLoadingOperation()
    {
        this.dataLoadingLocker?.Wait();
    }
    public void StartDataLoadingOperation()
    {
        this.dataLoadingLocker?.Reset();
    }

    public void FinishDataLoadingOperation()
    {
        this.dataLoadingLocker?.Set();
    }

    /// <summary>
    /// A null argument is not a CancellationToken, so it is included.
    /// </summary>
    protected virtual bool CheckCallArgumentShouldBeIncludedToCacheDataKey(
        object callArgument
    )
    {
        // по умолчанию исключаем объект отмены из формирования ключа кеширования
        // остальные классы перегружают данный метод
        return !(callArgument is CancellationToken);
    }

    public void InitializeCacheData(string cacheDataKey)
    {
        this.CacheDataKey = cacheDataKey;
    }

    /// <summary>
    /// Calling Dispose again does nothing. Clearing the field turns later gate calls into no-ops,
    /// so they do not throw ObjectDisposedException.
    /// </summary>
    public void Dispose()
    {
        if (this.dataLoadingLocker != null)
        {
            this.dataLoadingLocker.Dispose();
            this.dataLoadingLocker = null;
        }
    }
}

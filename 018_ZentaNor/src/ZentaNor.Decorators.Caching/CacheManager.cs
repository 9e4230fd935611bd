namespace ZentaNor.Decorators.Caching;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Caching;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Caching.CacheDataManagers;
using Rest.Contracts.Models;

/// <summary>
/// Keeps one cache data manager per method call key in a MemoryCache. All collection changes are
/// made under one lock.
/// </summary>
public class CacheManager : ICacheManager
{
    private const string CacheConfig = "DradaZoCache";

    private readonly MemoryCache cacheDataObjects;
    private readonly ICacheDataFactory cacheDataFactory;
    private readonly object updateCacheDataCollectionLocker;

    public CacheManager(ICacheDataFactory cacheDataFactory)
    {
        this.cacheDataFactory = cacheDataFactory;
        this.updateCacheDataCollectionLocker = new object();
        // The name selects this instance's settings in the memoryCache configuration section, if
        // it has any.
        this.cacheDataObjects = new MemoryCache(CacheConfig);
    }

                
        
    /// <summary>
    /// Выполняет поиск объекта для работы с кэшем вызова текущего метода
    /// </summary>
    /// <param name="callInfo">Информация о текущем вызове</param>
    /// <returns>Объект для работы с кэшем данных вызова метода</returns>
    public BaseCacheDataManager GetCacheDataManagerForMethod(CallInformation callInfo)
    {
        // The key lookup and the insert run under one lock, so concurrent calls with the same key
        // get the same manager.
        lock (this.updateCacheDataCollectionLocker)
        {
            var methodKey = this.cacheDataFactory.CreateMethodCallKey(callInfo);

            // The key must not be null, which holds only for methods returning a generic
            // OperationResult. MemoryCache throws on a null key or a null value.
            if (this.cacheDataObjects.Contains(methodKey))
            {
                return this.cacheDataObjects.Get(methodKey) as BaseCacheDataManager;
            }
            else
            {
                var cacheDataForCall = this.cacheDataFactory.CreateCacheDataManagerForCall(callInfo, methodKey);
                // New entries get no absolute expiration until SaveCacheData sets one.
                this.cacheDataObjects.Set(methodKey, cacheDataForCall, this.CreateCacheItemPolicy());
                         
                return cacheDataForCall;
            }
        }
    }
        
     
    /// <summary>
    /// Metod saves new cache data received from method call.
    /// It is possible that more then one call interceptor fall under the same cache configuration. 
    /// Then all interceptors could simulteniously ask cache for the data.
    /// If cache contains no data for method, first interceptor will start execution, and others will wait
    /// until first interceptor will save data to the same cache manager 
    /// and will lock the same UI control
    /// These method, getting call result, should save and return the most actual method call result
    /// If more then one interceptor is triggered, 
    /// data should be saved only in case if there is no another saved data from another call
    /// </summary>
    /// <param name="callInfo">Method call information. Used to correctly update cache after call.</param>
    /// <param name="result">Method call result value</param>
    /// <param name="lifeTime">Cached data lifetime in seconds</param>
    /// <returns>The same method call result value</returns>
    public object SaveCacheData(CallInformation callInfo, BaseCacheDataManager cacheDataManager, object result, int lifeTime)
    {
        lock (this.updateCacheDataCollectionLocker)
        {
            var operationResult = result as OperationResult;
            // Results that are not an OperationResult are always stored. A failed OperationResult
            // is not stored.
            if (operationResult == null || operationResult.IsSuccessful)
            {
                lock (cacheDataManager)
                {
                    cacheDataManager.UpdateCachedResult(callInfo, result, lifeTime);

                    // The manager is written back only if its entry still exists. An entry removed
                    // in the meantime is not re-added. The new policy expires lifeTime seconds
                    // from now, so 300 gives five minutes.
                    if (this.cacheDataObjects.Contains(cacheDataManager.CacheDataKey))
                    {
                        this.cacheDataObjects.Set(
                            cacheDataManager.CacheDataKey, 
                            cacheDataManager, 
                            this.CreateCacheItemPolicy(DateTimeOffset.Now.AddSeconds(lifeTime)));
                    }

                    // Returns what the manager holds, which may differ from result, depending on
                    // how the manager merges it.
                    return cacheDataManager.CachedMethodResult;
                }
            }
            else
            {
                // After a failure, an entry with no data is dropped so the next call tries again.
                // Cached data that already exists is kept.
                if (cacheDataManager.CachedMethodResult == null)
                {
                    this.cacheDataObjects.Remove(cacheDataManager.CacheDataKey);
                }

                return result ;
            }
        }
    }
        
    /// <summary>
    /// Invalidate cache data for specific method call
    /// </summary>
    /// <typeparam name="T">Method return type</typeparam>
    /// <param name="methodExpression">Lambda expression of method and its arguments</param>
    public void InvalidateCacheDataForMethod<T>(Expression<Func<T>> methodExpression)
    {
        lock (this.updateCacheDataCollectionLocker)
        {
            CallInformation callInfo = this.GetCallInformationFromExpression(methodExpression);
            var cacheDataKey = this.cacheDataFactory.CreateMethodCallKey(callInfo);
            if (this.cacheDataObjects.Contains(cacheDataKey))
            {
                var cacheDataObject = this.cacheDataObjects[cacheDataKey] as BaseCacheDataManager;
                // True means fully invalidated, so the entry is removed. False keeps the partly
                // invalidated manager.
                if (cacheDataObject.InvalidateCachedData(callInfo))
                {
                    this.cacheDataObjects.Remove(cacheDataKey);
                }
            }
        }
    }

    /// <summary>
    /// Invalidate cachekeys for tokenExpiration 
    /// </summary>
    /// <remarks>This invalidation is temporary. As it's cosidered as part of
    /// authentification change in later while the invalidation would be
    /// controled entirely from authentification.</remarks>
    /// <param name="predicate">criteria method</param>
    public void InvalidateKeys(Func<string, bool> predicate)
    {
        lock (this.updateCacheDataCollectionLocker)
        {
            // Keys are copied to a list before any removal, so the cache is not changed while it
            // is being enumerated.
            var cacheKeysToRemove = this.cacheDataObjects.Select(kvp => kvp.Key).ToList().Where(cacheKey => predicate(cacheKey)).ToList();
            if (cacheKeysToRemove.Any())
            {
                foreach (var cacheKey in cacheKeysToRemove)
                {
                    this.cacheDataObjects.Remove(cacheKey);
                }
            }
        }
    }

    /// <summary>
    /// Clear cache data
    /// </summary>
    public void ClearCacheData()
    {
        lock (this.updateCacheDataCollectionLocker)
        {
            var cacheKeysToRemove = this.cacheDataObjects.Select(kvp => kvp.Key).ToList();
            foreach (var cacheKey in cacheKeysToRemove)
            {
                this.cacheDataObjects.Remove(cacheKey);
            }
        }
    }

    /// <summary>
    /// The body must be a method call, as in () =&gt; svc.Get(id). Each argument expression is
    /// compiled and run now to get its current value.
    /// </summary>
    private CallInformation GetCallInformationFromExpression<T>(Expression<Func<T>> methodExpression)
    {
        var methodCallExpression = methodExpression.Body as MethodCallExpression;

        return new CallInformation
        {
            Method = methodCallExpression.Method,
            MethodArguments = methodCallExpression
                                                    .Arguments
                                                    .Select(expression => Expression.Convert(expression, typeof(Object)))
                                                    .Select(member => Expression.Lambda<Func<Object>>(member))
                                                    .Select(expression => expression.Compile())
                                                    .Select(func => func())
                                                    .ToArray()
        };
    }

    private CacheItemPolicy CreateCacheItemPolicy(DateTimeOffset? absoluteExpiration = null)
    {
        var cipm = new CacheItemPolicy
            {
                RemovedCallback = arguments =>
                    {
                        // Threads blocked in WaitDataLoadingOperation are released before the gate
                        // is disposed. Every value stored in this cache is a manager.
                        var cacheDataManager = arguments.CacheItem.Value as BaseCacheDataManager;
                        cacheDataManager.FinishDataLoadingOperation();
                        cacheDataManager.Dispose();
                    }
            };
        if (absoluteExpiration.HasValue)
        {
            cipm.AbsoluteExpiration = absoluteExpiration.Value;
        }
        return cipm;
    }
}

/*
 * Caches the results of intercepted method calls, using a cache data manager obtained from the
 * cache manager for each call. ShouldSkip waits for any running load, then returns the cached
 * result when it is current. Otherwise it starts a load and stores the manager in the call's
 * InvocationContext. OnExit saves the real return value through the cache manager and finishes the
 * load, while OnException only finishes it. Calls served from cache are flagged so that both exit
 * paths leave the manager alone.
 */
using System;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Caching.CacheDataManagers;

namespace ZentaNor.Decorators.Caching.Decorators
{
    public abstract class CacheCallDecorator : ISkipExecutionDecorator, IUpdateReturnValueDecorator, IExceptionHandlerDecorator
    {
        /// <summary>
        /// Keys into the per-call InvocationContext that carry state from ShouldSkip to OnExit and
        /// OnException.
        /// </summary>
        private const string CacheDataManagerKey = "CacheDataManager";
        private const string IsCallSkipped = "IsCallSkiped";
        private readonly ICacheManager cacheManager;

        public CacheCallDecorator(ICacheManager cacheManager)
        {
            this.cacheManager = cacheManager;
        }

        /// <summary>
        /// Set by subclasses and read only when saving, so the lifetime source is first evaluated
        /// on the first save.
        /// </summary>
        protected Lazy<int> CacheLifeTime { get; set; }

        /// <inheritdoc />
        public bool ShouldSkip(CallInformation callInfo)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public bool ShouldSkip<T>(CallInformation callInfo, out T result) where T : class
        {
            result = null;
            var cacheDataManager = cacheManager.GetCacheDataManagerForMethod(callInfo);
            // Waiting first lets the freshness check see data from a load that another call may
            // have in progress.
            cacheDataManager.WaitDataLoadingOperation();

            if (cacheDataManager.CheckIsActual(callInfo))
            {
                callInfo.InvocationContext.Add(IsCallSkipped, true);
                result = cacheDataManager.CachedMethodResult as T;
                return true;
            }

            // The load begun here is finished in OnExit or OnException.
            cacheDataManager.StartDataLoadingOperation();

            cacheDataManager.UpdateCallInfo(callInfo);
            callInfo.InvocationContext.Add(CacheDataManagerKey, cacheDataManager);

            return false;
        }

        /// <inheritdoc />
        public object OnExit(CallInformation callInfo, object returnValue)
        {
            var isCallSkipped = callInfo.InvocationContext.ContainsKey(IsCallSkipped) && Convert.ToBoolean(callInfo.InvocationContext[IsCallSkipped]);
            if (isCallSkipped)
            {
                return returnValue;
            }

            var cacheDataManager = callInfo.InvocationContext[CacheDataManagerKey] as BaseCacheDataManager;

            try
            {
                // Whatever SaveCacheData returns becomes the call's return value.
                return cacheManager.SaveCacheData(callInfo, cacheDataManager, returnValue, CacheLifeTime.Value);
            }
            finally 
            {
                // Placed in finally so the load ends even when saving throws.
                cacheDataManager.FinishDataLoadingOperation();
            }
        }

        /// <inheritdoc />
        public bool OnException(CallInformation callInfo, Exception exception)
        {
            var isCallSkipped = callInfo.InvocationContext.ContainsKey(IsCallSkipped) && Convert.ToBoolean(callInfo.InvocationContext[IsCallSkipped]);
            if (!isCallSkipped)
            {
                var cacheDataManager = callInfo.InvocationContext[CacheDataManagerKey] as BaseCacheDataManager;
                cacheDataManager.FinishDataLoadingOperation();
            }

            return false;
        }
    }
}

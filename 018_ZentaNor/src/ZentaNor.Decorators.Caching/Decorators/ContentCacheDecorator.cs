/*
 * Cache decorator for content calls, whose cached results use the content lifetime from cache
 * settings, read lazily on first save.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Decorators.Caching.Decorators
{
    public class ContentCacheDecorator : CacheCallDecorator, IContentCacheDecorator
    {
        public ContentCacheDecorator(ICacheManager cacheManager, ICacheSettings cacheSettings)
            : base(cacheManager)
        {
            CacheLifeTime = new Lazy<int>(() => cacheSettings.ContentLifetime);
        }
    }
}

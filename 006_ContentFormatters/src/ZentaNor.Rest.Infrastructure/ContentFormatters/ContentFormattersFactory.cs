/*
 * Hands out one shared instance per formatter type, created with new T() on the first request and
 * reused afterwards, so a formatter must keep no per-request state.
 */
using System;
using System.Collections.Concurrent;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.ContentFormatters
{
    public class ContentFormattersFactory : IContentFormattersFactory
    {
        private readonly ConcurrentDictionary<Type, IContentFormatter> formatters = new ConcurrentDictionary<Type, IContentFormatter>();

        public T GetSpecific<T>() where T : IContentFormatter, new()
        {
            return (T)formatters.GetOrAdd(typeof(T), type => new T());
        }
    }
}

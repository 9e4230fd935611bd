/*
 * Pairs a locally cached document with a cache activity type. Both values are set once in the
 * constructor and have private setters.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class CacheDocumentActivityInfo
    {
        public CacheDocumentActivityInfo(LocalCachedDocumentInfo localCachedDocumentInfo, CacheDocumentActivityType cacheDocumentActivityType)
        {
            LocalCachedDocumentInfo = localCachedDocumentInfo;
            CacheDocumentActivityType = cacheDocumentActivityType;
        }

        public LocalCachedDocumentInfo LocalCachedDocumentInfo { get; private set; }
        public CacheDocumentActivityType CacheDocumentActivityType { get; private set; }
    }
}

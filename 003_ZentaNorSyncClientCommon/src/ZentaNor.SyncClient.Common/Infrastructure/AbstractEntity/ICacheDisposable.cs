/*
 * Declares a single method, CleanCache, for types whose cached data can be cleared.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICacheDisposable
    {
        void CleanCache();
    }
}

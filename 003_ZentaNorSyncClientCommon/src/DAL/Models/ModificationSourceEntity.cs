/*
 * Marks whether a change came from pull sync or push sync.
 */
namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public enum ModificationSourceEntity
    {
        PullSync, PushSync
    }
}

/*
 * Counts both Delete and DeletePermanently as deletions, so callers test one condition instead of
 * two.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;

namespace ZentaNor.SyncClient.Common.Helpers
{
    public static class PushActionTypeExtensions
    {
        public static bool IsDelete(this PushActionType pushActionType) =>
            pushActionType == PushActionType.Delete || pushActionType == PushActionType.DeletePermanently;
    }
}

/*
 * Decides, from a PushActionInfo, whether that push action should be processed.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public interface IPushActionsFilter
    {
        bool CheckIfActionShouldBeProcessed(PushActionInfo pushActionInfo);
    }
}

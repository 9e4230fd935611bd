/*
 * Builds a PushActionBase from a PushActionInfo.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public interface IPushActionFactory
    {
        PushActionBase CreatePushAction(PushActionInfo pushActionInfo);
    }
}

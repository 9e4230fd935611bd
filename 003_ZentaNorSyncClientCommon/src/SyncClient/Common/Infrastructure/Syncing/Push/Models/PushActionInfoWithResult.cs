/*
 * Holds a push action's result next to a PushActionInfo that the constructor builds from the
 * action, so holders keep the info and result rather than the action itself.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
    public class PushActionInfoWithResult
    {
        public PushActionInfoWithResult(PushActionBase pushAction, PushActionResult pushActionResult)
        {
            PushActionInfo = new PushActionInfo(pushAction);
            PushActionResult = pushActionResult;
        }

        public PushActionInfo PushActionInfo { get; }

        public PushActionResult PushActionResult { get; }
    }
}

/*
 * Processes one pull action into a PullActionResult, taking a cancellation token for the work.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull
{
    public interface IPullActionProcessor
    {
        PullActionResult ProcessPullAction(PullActionBase pullAction, CancellationToken token);
    }
}
